using System.IO;
using System.Collections.Generic;

namespace Cam2d2
{
	public partial class NCLisp2
	{
		// The post-processor's hidden strings (empty, see IGFORMAT); the names of the operation
		// passes are those that GetOps files them under. PARTSLIST is searched for with
		// String.Replace, which takes no empty string, so it gets one zero char.
		const string BEGINPART = "";
		const string CLOSEBRACKET = "";
		const string COMMA = "";
		const string COMMANDSDONE = "";
		const string CUTORDERNOTINUSE = "";
		const string DRAWFIXTURE = "";
		const string FORMAT = "";
		const string LISPFILEGENERATED = "";
		const string MIDLFILE = "";
		const string NCOMMANDLISTDONE = "";
		const string NDFINITIONSDONE = "";
		const string NDFINITIONSDONECD = "";
		const string NONE = "";
		const string OPENBRACKET = "";
		const string PARTSLIST = "\0";
		const string QUALITYDONE = "";
		const string SETDATAPOINT = "";
		const string SPACE = "";
		const string THICKNESSDONE = "";
		const string TXTFILE = "";
		const string DRILLING = NCMessage.LOCSTR__DRILLPRIM;
		const string INKJET = NCMessage.LOCSTR__ADVHMARKPRIM;
		const string PREPIERCING = NCMessage.CAM_FORM2_NCLISP_5;
		const string DEFAULT = NCMessage.LOCSTR__TAK;

		/// <summary>
		/// A part header without a flag (a plain part).
		/// </summary>
		void WritePart(StringWriter sw, int cidx, ref int partidx, EntityPart partent, double cox, double coy, int mode, Dictionary<PartID, int> pdefs, Dictionary<PartInstance, int> pinst)
		{
			WritePart(sw, cidx, ref partidx, partent, cox, coy, mode, pdefs, pinst, 0);
		}
	}
}
