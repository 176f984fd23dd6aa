/*
 * Writes the drawing, or only a selection of it, to a file whose name and writer come from a save
 * dialog. With no selection, the chosen writer receives the whole model space. Otherwise the
 * selection is first written in DIG format to memory and read back into a fresh drawing, so the
 * writer gets a drawing that holds only those entities.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
namespace DALVEREX.DORROTRA
{
  public class CommandExport : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.Export;
      unique_id = ad.ajm.xgq();
    }
    /// <summary>
    /// Shared across runs; after a successful file choice it is rebuilt from the chosen file's
    /// extension, so the next export starts from the same type.
    /// </summary>
    static string defaultSaveFilter = ad.ajm.xgs();
    public void Execute()
    {
      if (!CoreAPI.clu(ad.ajm.krz()))
        return;
      Drawing dwg = CoreAPI.GetDrawingOrExcept();
      string selectfile = null;

      List<LinkListNode<Entity>> ents = null;
      InputSelect sel = new InputSelect(LTF.SelectObjects, LTF.All, InputSelectStyle.Reselect, true);
      if (sel.Activate() == InputResult.OK)
      {
        // An empty selection means everything and takes the null path below.
        if (sel.SelectedEntites.Count == 0)
          ents = null;
        else
          ents = sel.SelectedEntites;
      }
      else return;

      selectfile = dwg.FileName;
      IFileWriter writer;
      if (CoreAPI.SelectSaveFileName(ref selectfile, out writer, false, false, defaultSaveFilter))
      {
        defaultSaveFilter = ad.ajm.ffg() + System.IO.Path.GetExtension(selectfile);
        if (writer == null)
          throw new Exception(ad.ajm.xgr() + selectfile + ad.ajm.ekc());

        CoreAPI.WriteLine(ad.ajm.ekc() + selectfile + ad.ajm.ekc());

        string dir = System.IO.Path.GetDirectoryName(selectfile);
        System.IO.FileStream fs = new System.IO.FileStream(selectfile, System.IO.FileMode.Create);
        try
        {
          if (ents == null)
          {
            writer.WriteStream(fs, dwg, dwg.ModelSpace.Data, null);
            // The finally block still closes the stream after this early return.
            return;
          }

          Set<LinkListNode<Entity>> selents = new Set<LinkListNode<Entity>>(ents);

          FileWriterDIG temp = new FileWriterDIG();
          using (System.IO.MemoryStream mstream = new System.IO.MemoryStream())
          {
            // Compression is switched off for the temporary in-memory write and restored after the
            // read-back.
            bool okcompress = DALVEREX.DORROTRA.CoreAPI.SystemVariables.CompressFile;
            CoreAPI.SystemVariables.CompressFile = false;
            temp.WriteStream(mstream,dwg,dwg.ModelSpace.Data,selents);
            // Rewinds the stream so the reader starts at the data just written.
            mstream.Position = 0;
            FileReaderDIG tempr = new FileReaderDIG();
            Drawing ndrawing =new Drawing();
            ndrawing.Variables.UnitSystem = dwg.Variables.UnitSystem;
            Genamo.Extents2d ext = new Genamo.Extents2d();
            Point2d r;
            tempr.ReadStream(mstream, ndrawing, ndrawing.ModelSpace, ref ext, out r,false);            
            writer.WriteStream(fs, ndrawing, ndrawing.ModelSpace.Data, null);
            CoreAPI.SystemVariables.CompressFile = okcompress;
          }
        }
        finally
        {
          fs.Close();
        }
      }
    }

  }//end cls
}
