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

namespace SELRATEC
{
    /// <summary>
    /// Static facade over the sheet database; write and register members check the "CAM2D" license
    /// first.
    /// </summary>
    public static class SheetDB
    {
        #region Database Functions
        public static string Get(int id, string column)
        {
            if (!CoreAPI.CheckLicenseWithErrorMessage("CAM2D"))
                return null;
            List<Row> result = DBSQLite3.CreateSheet(Cam2d2.SheetDBForm.SheetDBName).Select("select * from sheets where id=" + id);
            if (result.Count <= 0)
                return null;

            if (result[0].HasColumn(column))
                return result[0].AsString(column);
            else
                return null;
        }

        public static void Set(int id, string column, object val)
        {
            if (!CoreAPI.CheckLicenseWithErrorMessage("CAM2D"))
                return;

            DBSQLite3 db = DBSQLite3.CreateSheet(Cam2d2.SheetDBForm.SheetDBName);
            Row sheet = new Row();
            sheet[column] = val;
            db.Update("sheets", "id=" + id, sheet);
        }

        /// <summary>
        /// Registers an EntitySheet to the database. Return the database index or -1 if error.
        /// If addparts=true then all EntityParts on the sheet are also added. Otherwise, if locksheet=true, the EntityParts are fixed on the sheet so they will not be detected as EntityParts anymore - useful to add small sheets with fixed parts to the database.
        /// </summary>
        public static int RegisterSheet(object sheet, int quantity = 1, bool addparts = false, bool locksheet = false, bool scrap = false)
        {
            // The material and machine are taken before the entity is checked, so they are fetched
            // even when the handle is rejected.
            if (!CoreAPI.CheckLicenseWithErrorMessage("CAM2D"))
                return -1;

            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            LinkListNode<Entity> p = API.ToEntity(sheet);
            if (p == null || !(p.Data is EntitySheet))
                return -1;
            EntitySheet s = p.Data as EntitySheet;

            Cam2d2.SheetDB db = new Cam2d2.SheetDB();
            db.mat2 = mat;
            db.mac = mac;
            List<LinkListNode<Entity>> lstParts = new List<LinkListNode<Entity>>();
            // addparts takes precedence: when it is true, locksheet is ignored and the sheet is
            // not locked.
            if (addparts)
                lstParts = CamAPI.FindAllEntityPartsAndCutordersOnSheet(s, true);
            else if (locksheet)
                s = CommandLockSheet.Lock(s, false);

            // The database stores scrap as the integer 1 or 0, not as a bool.
            db.scrap = scrap ? 1 : 0;
            db.InsertOrUpdate2(s, lstParts, quantity);

            // The sheet and any collected parts are erased from the drawing after they are stored,
            // so a registered sheet no longer stays in the drawing. When addparts is false, the
            // list is empty and nothing extra is erased.
            CoreAPI.CurrentDrawing.EraseEntities(lstParts);
            CoreAPI.CurrentDrawing.EraseEntity(p);

            return db.id;
        }
        #endregion

        #region Insert Sheets

        /// <summary>
        /// Loads a sheet from the database and inserts it. Return the ENtity or null if unsuccess.
        /// Countdown: a sheet can be registered with a quantity other than 1, countdown=true (default) decreases DB.quantity by 1.
        /// </summary>
        public static object InsertSheet(int id, bool countdown = true)
        {
            Cam2d2.SheetDB sdb = new Cam2d2.SheetDB();
            sdb.id = id;
            sdb.LoadSheet();
            // A null sheet after loading means the id was not found, and the quantity is left
            // untouched.
            if (sdb.sht == null)
                return null;

            if (countdown)
            {
                // The quantity is decremented and saved before the insert, and nothing here stops
                // it at zero; for example, 1 becomes 0 and then -1.
                sdb.quantity--;
                sdb.UpdateDatabase();
            }
            return Cam2d2.SheetDBForm.InsertToDrawing(sdb);
        }
        #endregion
    }
}
