/*
 * Writes a report of the selected parts to an XML file. CreateTestData fills a ReportDataX25 with
 * name and template strings, the current time, and one ReportPart per selected entity, then
 * serializes the whole graph with XmlSerializer. Each ReportPart copies name, quantity, customer,
 * date, area and length from its part definition and carries a 256 by 256 PNG thumbnail as Base64
 * text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
    // Define the data class.
    [Serializable()]
    public class ReportDataX25
    {
        /// <summary>
        /// XmlSerializer writes the public get/set properties; CreateTestData never sets ID, so it
        /// is written as 0.
        /// </summary>
        public int ID { get; set; }
        public ReportInfoX25 ReportInfo { get; set; }
        public List<ReportPart> Parts { get; set; }

        public static void CreateTestData(string fname)
        {
            ReportDataX25 report_data = new ReportDataX25()
            {
                Parts = new List<ReportPart>()
            };

            report_data.ReportInfo = new ReportInfoX25()
            {
                Name = Rapido.ajm.msk,
                Date = DateTime.Now,
                Template = Rapido.ajm.msl
            };

            foreach (LinkListNode<Entity> nd in CamAPI.SelectParts())
            {
                EntityPart ep = nd.Data as EntityPart;
                report_data.Parts.Add(new ReportPart(ep));
            }

            // Create a serializer to write the report data to XML.
            XmlSerializer x = new XmlSerializer(typeof(ReportDataX25));

            // FileMode.Create overwrites an existing file; the stream is closed on both paths, and
            // a serialization error is rethrown after closing.
            System.IO.FileStream fs = new System.IO.FileStream(fname, System.IO.FileMode.Create);

            try
            {
                // Serialize the report data.
                x.Serialize(fs, report_data);

            }
            catch
            {
                fs.Close();
                throw;
            }
            // Tidy up by closing files.
            fs.Close();
        }
    }

    [Serializable()]
    public class ReportInfoX25
    {
        public string Name { get; set; }
        public DateTime Date { get; set; }
        public string Template { get; set; }
    }

    [Serializable()]
    public class ReportPart
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to read the report back.
        /// </summary>
        public ReportPart()
            : base()
        {

        }

        public ReportPart(EntityPart prt)
            : base()
        {
            PartDef def = prt.Part.Part;

            Name = def.Name;
            Quantity = def.Quantity;
            Customer = def.Customer;
            Date = def.Date;

            // Area and length come from the definition's Original geometry.
            Area = def.Original.Area;
            Length = def.Original.Length;

            SmallImage = CreateImage(prt, 256);

        }

        private string CreateImage(EntityPart prt, Int32 h)
        {
            List<Entity> Parts = new List<Entity>();

            Parts.Add(prt);

            ImageDumper2 dumper = new ImageDumper2();
            // The entity is rendered alone into a square image h pixels on each side.
            return ImageToBase64(dumper.CreateImage(Parts, h, h, 1, Color.White, true, true));

        }


        private string ImageToBase64(Image image)
        {
            try
            {
                // Only Bitmap images are encoded; any other image gives null, as does any error,
                // which is first shown in a message box.
                Bitmap bm = image as Bitmap;
                if (bm == null) return null;

                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                bm.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;

                // InsertLineBreaks splits the Base64 text into 76-character lines, which
                // Convert.FromBase64String accepts.
                return Convert.ToBase64String(ms.ToArray(), Base64FormattingOptions.InsertLineBreaks);                
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return null;
            }
        }

        public string Name { get; set; }
        public int Quantity { get; set; }
        public string Customer { get; set; }
        public DateTime Date { get; set; }


        /// <summary>
        /// DBID is never assigned here and stays 0.
        /// </summary>
        public int DBID { get; set; }



        public double Area { get; set; }
        public double Length { get; set; }


        public string SmallImage { get; set; }
    }
}
