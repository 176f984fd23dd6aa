/*
 * Reads, writes, inserts and registers parts kept in the shared organizer SQLite database, whose
 * table "parts" is addressed by integer id, and in its parts folder. Every method first checks the
 * ORGANIZER license and, when it fails, returns null, -1 or nothing without touching the database.
 * Get, Find and Set each open the same database file on every call. InsertPart loads a stored
 * drawing for an id, and RegisterPart hands a drawing entity to the register form, which assigns
 * the id.
 */
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.Organizer;
using DALVEREX.DORROTRA.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Cam2d2;
using System.IO;

namespace SELRATEC
{
    public static class Organizer
    {
        #region Database Functions
        public static string Get(int id, string column)
        {
            if (!CoreAPI.CheckLicenseWithErrorMessage("ORGANIZER"))
                return null;
            // Only the first matching row is read; a column absent from that row yields null, just
            // like a missing id.
            List<Row> result = DBSQLite3.Create(CoreAPI.PathShared + "Organizer\\organizer.db").Select("select * from parts where id=" + id);
            if (result.Count <= 0)
                return null;

            if (result[0].HasColumn(column))
                return result[0].AsString(column);
            else
                return null;
        }

        public static List<int> Find(string partname)
        {
            if (!CoreAPI.CheckLicenseWithErrorMessage("ORGANIZER"))
                return null;

            // Single quotes are doubled so the name stays one SQL literal, so O'Neil becomes
            // 'O''Neil'; a null name searches for the empty name.
            List<Row> result = DBSQLite3.Create(CoreAPI.PathShared + "Organizer\\organizer.db").Select("select id from parts where name='" + (partname ?? "").Replace("'", "''") + "'");
            // No match returns null rather than an empty list, so callers must check for null.
            if (result.Count <= 0)
                return null;
            List<int> ret = new List<int>();
            foreach (Row r in result)
                ret.Add(r.AsInt("id"));
            return ret;
        }

        public static void Set(int id, string column, object val)
        {
            if (!CoreAPI.CheckLicenseWithErrorMessage("ORGANIZER"))
                return;

            DBSQLite3 db = DBSQLite3.Create(CoreAPI.PathShared + "Organizer\\organizer.db");
            // The row carries only this one column, so the update changes just that field of the
            // row with this id.
            Row part = new Row();
            part[column] = val;
            db.Update("parts", "id=" + id, part);
        }
        #endregion Database Functions

        #region Add Parts
        public static object InsertPart(int id)
        {
            if (!CoreAPI.CheckLicenseWithErrorMessage("ORGANIZER"))
                return null;

            // The drawing file is named after the id, so id 42 reads parts\42.dig.
            string f = CoreAPI.PathShared + "Organizer\\parts\\" + id + ".dig";
            if (File.Exists(f))
            {
                List<object> p = API.InsertDrawing(f);
                // Only the first inserted object is returned, even if the drawing yields several.
                if (p != null && p.Count > 0)
                    return p[0];
            }
            return null;
        }
        #endregion Add Parts

        #region Register Parts
        /// <summary>
        /// Registers an EntityPart as part to the database. Return the database index of the registered part or -1 if error.
        /// releasedforproduction decides, if the part is on the main page or a test part.
        /// </summary>
        /// <param name="part">the handle (Entity) returned by InsertDrawing or Selector. (not the output of InsertPart!)</param>
        public static int RegisterPart(object part, bool releasedforproduction = true)
        {
            if (!CoreAPI.CheckLicenseWithErrorMessage("ORGANIZER"))
                return -1;

            LinkListNode<Entity> p = API.ToEntity(part);
            // Any handle that does not resolve to an EntityPart is rejected before the register
            // form is called.
            if (p == null || !(p.Data is EntityPart))
                return -1;
            List<int> id = RegisterForm.RegisterParts(new List<LinkListNode<Entity>>() { p }, releasedforproduction);
            if (id == null || id.Count <= 0)
                return -1;
            else
                return id[0];
        }

        #endregion
    }
}
