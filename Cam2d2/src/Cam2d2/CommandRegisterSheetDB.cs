/*
 * Registers a command that opens the sheet-database registration form for the sheets the user
 * picks. Execute stops early if the license check fails, if no material and machine are available,
 * or if RECIPE.mdb is missing from the model folder for the drawing's unit system. Otherwise it
 * hands the selected sheets to SheetDBRegisterForm.Apply.
 */
using System.IO;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.Report3;

namespace Cam2d2
{
    /// <summary>
    /// Command Register Sheet DB
    /// </summary>
	public class CommandRegisterSheetDB : IUserCommand
	{
		#region IUserCommand Members

		/// <summary>
		/// Get Command Info
		/// </summary>
		/// <param name="name"></param>
		/// <param name="unique_id"></param>
		/// <param name="shortkey"></param>
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
            name = LTF.RegisterSheet;
            unique_id = nameof(CommandRegisterSheetDB);

            // Registers this command's id with CommandCustom whenever the command info is
            // requested.
            CommandCustom.Add(unique_id, false);
        }

        /// <summary>
        /// Uses Model.MM for metric drawings and Model.IN otherwise. Reading this property creates
        /// that folder and its Models subfolder if they are missing. The returned RECIPE.mdb path
        /// sits in the model folder, not in Models.
        /// </summary>
        private string SheetDBName
        {
            get
            {
                bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
                string ModelDirectory = CoreAPI.PathShared + "Model.MM" + @"\";
                if (!metric)
                    ModelDirectory = CoreAPI.PathShared + "Model.IN" + @"\";

                string ModelDatabaseDirectory = ModelDirectory + "Models" + @"\";
                if (!Directory.Exists(ModelDirectory))
                    Directory.CreateDirectory(ModelDirectory);
                if (!Directory.Exists(ModelDatabaseDirectory))
                    Directory.CreateDirectory(ModelDatabaseDirectory);

                return ModelDirectory + "RECIPE.mdb";
            }
        }

        /// <summary>
        /// Execute
        /// </summary>
        public void Execute()
		{
            // check license
            if (!CoreAPI.HasRead(LIC_VER.R24_1))
                return;

            Material2 mat;
            Machine2 mac;
            if (!CamAPI.GetMatMac(out mat, out mac))
                return;

            // Reading SheetDBName here creates the folders even when the database is missing, so a
            // first run leaves empty folders and shows the message.
            if (!File.Exists(SheetDBName))
            {
                MessageBox.Show(".mdb file not found");
                return;
            }

            var sht_info = CamAPI.SelectSheets();
            // A null or empty selection ends the command silently.
            if (sht_info == null || sht_info.Count <= 0)
            {
                return; 
            }

            SheetDBRegisterForm.Apply(sht_info);

            return;
		}

		#endregion
	}
}
