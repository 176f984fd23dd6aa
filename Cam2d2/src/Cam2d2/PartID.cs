/*
 * Holds the identifying and nesting settings of one part and moves them to and from an XML node.
 * WriteToXml stores each value under its own key through the writer helper, and ReadFromXml reads
 * the same keys back. A key added to one method needs a matching read or write in the other.
 */
using DALVEREX.DORROTRA;
using System;
using System.Drawing;
using System.Globalization;
using NestCNSMelbelia;
using System.Xml;

namespace Cam2d2
{
    public class PartID : IDrawingXmlIO
    {
        /// <summary>
        /// Fields start at placeholder values, so a part from the default constructor can be
        /// written at once; DBID -1 matches the default used when reading.
        /// </summary>
        public string Name = KeyValues.NO_NAME;
        public int Quantity = 1;
        public DateTime Date = DateTime.Now;
        public int DBID = -1;
        public string Customer = KeyValues.NO_NAME;
        public Guid guid = Guid.NewGuid();
        public int Filler = 0;
        public RotSteps Rot = RotSteps.None;
        public PriorityEnum Priority = PriorityEnum.None;
        public bool CommonCut = true;
        public bool UseHoles = true;
        /// <summary>
        /// Null means the part has no color of its own; a set color is written only after a flag
        /// key saying it is present.
        /// </summary>
        public Color? PartColor = null;
        public string User1 = KeyValues.NO_NAME;
        public string User2 = KeyValues.NO_NAME;
        public string User3 = KeyValues.NO_NAME;
        public string User4 = KeyValues.NO_NAME;
        public string User5 = KeyValues.NO_NAME;

        public PartID() { }
        /// <summary>
        /// Copies every field except guid, so the copy keeps the new Guid from its field
        /// initializer and is a distinct part with the same settings.
        /// </summary>
        public PartID(PartID pid)
        {
            Name = pid.Name;
            Quantity = pid.Quantity;
            Date = pid.Date;
            DBID = pid.DBID;
            Customer = pid.Customer;
            Filler = pid.Filler;
            Rot = pid.Rot;
            Priority = pid.Priority;
            CommonCut = pid.CommonCut;
            UseHoles = pid.UseHoles;
            PartColor = pid.PartColor;
            User1 = pid.User1;
            User2 = pid.User2;
            User3 = pid.User3;
            User4 = pid.User4;
            User5 = pid.User5;
        }

        public void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            // A null Name is left out of the XML; on reading, the absent key falls back to the
            // current Name.
            if (Name != null)
                wd.WriteString(where, KeyValues.PARTID_NAMENAME, Name);
            wd.WriteInteger(where, KeyValues.PARTID_QUANTITYNAME, Quantity);
            // Invariant culture keeps the text the same on every machine, so the invariant parse
            // in ReadFromXml can read it back.
            wd.WriteString(where, KeyValues.PARTID_DATENAME, Date.ToString(CultureInfo.InvariantCulture));
            wd.WriteInteger(where, KeyValues.PARTID_DBIDNAME, DBID);
            wd.WriteString(where, KeyValues.PARTID_CUSTOMERNAME, Customer);
            wd.WriteString(where, KeyValues.PARTID_GUIDNAME, guid.ToString());
            wd.WriteInteger(where, KeyValues.PARTID_FILLER, Filler);
            // Enums are stored as their integer values; ReadFromXml casts them back without a
            // range check.
            wd.WriteInteger(where, KeyValues.PARTID_ROT, (int)Rot);
            wd.WriteInteger(where, KeyValues.PARTID_PRIORITY, (int)Priority);
            wd.WriteBool(where, KeyValues.PARTID_COMMONCUT, CommonCut);
            wd.WriteBool(where, KeyValues.PARTID_USEHOLES, UseHoles);
            wd.WriteBool(where, KeyValues.PARTID_HASALTERNATIVECOLOR, PartColor.HasValue);
            if (PartColor.HasValue)
                wd.WriteInteger(where, KeyValues.PARTID_ALTERNATIVECOLOR, ColorUtil.ColorToRGB(PartColor.Value));
            wd.WriteString(where, KeyValues.PARTID_USER1, User1);
            wd.WriteString(where, KeyValues.PARTID_USER2, User2);
            wd.WriteString(where, KeyValues.PARTID_USER3, User3);
            wd.WriteString(where, KeyValues.PARTID_USER4, User4);
            wd.WriteString(where, KeyValues.PARTID_USER5, User5);
            wd.WriteString(where, KeyValues.PARTID_USER1, User1);
        }

        public void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            // Most reads pass a default for an absent key; Quantity, Date and Customer pass none.
            Name = rd.ReadString(where, KeyValues.PARTID_NAMENAME, Name);
            Quantity = rd.ReadInteger(where, KeyValues.PARTID_QUANTITYNAME);
            Date = DateTime.Parse(rd.ReadString(where, KeyValues.PARTID_DATENAME), CultureInfo.InvariantCulture);
            DBID = rd.ReadInteger(where, KeyValues.PARTID_DBIDNAME, -1);
            Customer = rd.ReadString(where, KeyValues.PARTID_CUSTOMERNAME);
            // The default is the current guid text, so a file without a Guid keeps the one made at
            // construction.
            guid = new Guid(rd.ReadString(where, KeyValues.PARTID_GUIDNAME, guid.ToString()));
            Filler = rd.ReadInteger(where, KeyValues.PARTID_FILLER, 0);
            Rot = (RotSteps)rd.ReadInteger(where, KeyValues.PARTID_ROT, (int)RotSteps.None);
            Priority = (PriorityEnum)rd.ReadInteger(where, KeyValues.PARTID_PRIORITY, (int)PriorityEnum.None);
            CommonCut = rd.ReadBool(where, KeyValues.PARTID_COMMONCUT, true);
            UseHoles = rd.ReadBool(where, KeyValues.PARTID_USEHOLES, true);
            // When the flag is false or absent, PartColor is not touched and keeps the value it
            // had before the read.
            if (rd.ReadBool(where, KeyValues.PARTID_HASALTERNATIVECOLOR, false))
            {
                PartColor = ColorUtil.RGBToColor(rd.ReadInteger(where, KeyValues.PARTID_ALTERNATIVECOLOR, 0));
            }
            User1 = rd.ReadString(where, KeyValues.PARTID_USER1, KeyValues.NO_NAME);
            User2 = rd.ReadString(where, KeyValues.PARTID_USER2, KeyValues.NO_NAME);
            User3 = rd.ReadString(where, KeyValues.PARTID_USER3, KeyValues.NO_NAME);
            User4 = rd.ReadString(where, KeyValues.PARTID_USER4, KeyValues.NO_NAME);
            User5 = rd.ReadString(where, KeyValues.PARTID_USER5, KeyValues.NO_NAME);
        }
    }
}
