/*
 * Exports drawing entities to an image file. Execute asks for a selection, then a width and height
 * through GetInt, then a save path. The chosen file name decides whether ImageDumper2 draws into
 * an EMF metafile framed to the combined extents of the selection, or renders a raster image saved
 * as JPEG, BMP or PNG. Pixel sizes and the save dialog are fields, so the last width, height and
 * file name carry over between runs on the same instance. DumpWorldRectangle instead collects
 * model-space entities around a picked rectangle and writes a fixed 400 by 400 PNG.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
namespace DALVEREX.DORROTRA
{
  /// <summary>
  /// Summary description for CommandDumpImage.
  /// </summary>
  [System.Obsolete("This command is not used anymore it should be removed")]
  internal class CommandDumpImage : IUserCommand
  {

    /// <summary>
    /// Only name and unique_id are set; the shortcut passed in is left as it came.
    /// </summary>
    public  void GetCommandInfo(out string name,out string unique_id, ref ShortCutEx shortcut)
    {
      name= LTF.DumpImage;
      unique_id=ad.ajm.xgm();
    }

    void DumpWorldRectangle()
    {
      List<Entity> ents = new List<Entity>();

      Point2d p1;
      // Cancelling either prompt returns before anything is written; only Cancel is tested, so any
      // other result goes ahead.
      if (CoreAPI.GetPoint(out p1, null, LTF.SpecifyPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.Cancel)
        return;
      Point2d p2;
      if (CoreAPI.GetCorner(out p2, p1, LTF.SpecifyOppositeCorner, null) == InputResult.Cancel)
        return;
      Extents2d ext = new Extents2d(p1, p2);

      // Every model-space entity whose extents overlap the rectangle is kept, including ones only
      // partly inside it.
      CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, delegate(LinkListNode<Entity> ent)
      {
        if (ent.Data.Extents.Overlaps(ext))
          ents.Add(ent.Data);
      }
          );

      ImageDumper2 imgd = new ImageDumper2();
      System.Drawing.Image bmp = new System.Drawing.Bitmap(400, 400);
      // The image is framed by the picked rectangle, not by the entities' own extents, on a white
      // background.
      imgd.CreateImage(ents, 400, 400, ext, bmp, 5, System.Drawing.Color.White, true,true);
      bmp.Save(ad.ajm.xgn(), System.Drawing.Imaging.ImageFormat.Png);
    }

    /// <summary>
    /// Width and height persist across runs of the command as the last values entered.
    /// </summary>
    int pixw = 400;
    int pixh = 400;
    System.Windows.Forms.SaveFileDialog sd= new System.Windows.Forms.SaveFileDialog();
    /// <summary>
    /// Prompts until a whole number of at least 7 is entered; returns false if the prompt is
    /// cancelled, leaving res unchanged.
    /// </summary>
    bool GetInt(string msg, ref int res)
    {
      // The prompt opens with the current value, so accepting it unchanged keeps, say, 400.
      string nres = res.ToString();
      while (InputStringForm.Show(msg, ad.ajm.dkb(), ref nres, true,true,false))
      {
        int t;
        if (int.TryParse(nres, out t))
        {
          // Entering 5 or "abc" shows an error and asks again, while 12 is stored in res and
          // returns true.
          if (t < 7)
          {
            MessageBox.Show(LTF.InvalidValue);
            continue;
          }
          else res = t;
          return true;
        }
        else
        {
          MessageBox.Show(LTF.InvalidValue);
          continue;
        }
      }
      return false;
    }
    public void Execute()
    {
      Drawing mDrawing = CoreAPI.GetDrawingOrExcept();      

      sd.Filter = ad.ajm.xgo();
      // Dropping the extension leaves only the bare name from the last save as the suggested file
      // name.
      sd.FileName = System.IO.Path.GetFileNameWithoutExtension(sd.FileName);
      System.Collections.Generic.List<Entity> ents = new System.Collections.Generic.List<Entity>();
      InputSelect sel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
      if (sel.Activate() == InputResult.OK)
      {
        ImageDumper2 imgd = new ImageDumper2();

        // The height is asked only if the width prompt succeeded; cancelling the height still
        // keeps a newly entered width.
        if (GetInt(LTF.WidthInPixels, ref pixw) && GetInt(LTF.HeightInPixels, ref pixh))
        {
          if (sd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
          {
            // Entities are gathered only after the save dialog is accepted.
            foreach (LinkListNode<Entity> ent in sel.SelectedEntites)
            {
              ents.Add(ent.Data);
            }
            // The metafile path records drawing commands through a bitmap's device context; the
            // other path renders a raster image.
            if (sd.FileName.ToUpper().EndsWith(ad.ajm.ksh()))
            {
              using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(pixw, pixh))
              {
                using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bmp))
                {
                  // The bitmap's device context serves as the reference device for the metafile.
                  IntPtr hdc = gr.GetHdc();
                  try
                  {
                    using (System.Drawing.Imaging.Metafile mf = new System.Drawing.Imaging.Metafile(sd.FileName, hdc, System.Drawing.Imaging.EmfType.EmfOnly,ad.ajm.ksi()))
                    {
                      // eext starts empty and grows to cover every selected entity, so the
                      // metafile frames the whole selection.
                      DALVEREX.Genamo.Extents2d eext = new DALVEREX.Genamo.Extents2d();
                      foreach (Entity ent in ents)
                        eext.Append(ent.Extents);

                      // With TransparentImages set, the background is transparent; otherwise
                      // ColorUtil.ImageBackColor is used.
                      System.Drawing.Color backcolor = CoreAPI.SystemVariables.TransparentImages ? System.Drawing.Color.Transparent : ColorUtil.ImageBackColor;
                      imgd.CreateImage(ents, pixw, pixh, eext, mf, 3, backcolor, true,true);
                    }
                  }
                  finally
                  {
                    // The device context must be released before the Graphics is disposed.
                    gr.ReleaseHdc();
                  }
                }
              }
            }
            else
            {
              System.Drawing.Color backcolor = CoreAPI.SystemVariables.TransparentImages ? System.Drawing.Color.Transparent : ColorUtil.ImageBackColor;
              // This overload takes no extents, so framing is left to ImageDumper2.
              System.Drawing.Image bmp = imgd.CreateImage(ents, pixw, pixh, 3, backcolor, true,true);
              System.Drawing.Imaging.ImageFormat format = System.Drawing.Imaging.ImageFormat.Png;
              // The extension picks the raster format; any unmatched extension is saved as PNG.
              if (sd.FileName.ToUpper().EndsWith(ad.ajm.ksj()))
                format = System.Drawing.Imaging.ImageFormat.Jpeg;
              else if (sd.FileName.ToUpper().EndsWith(ad.ajm.ksk()))
                format = System.Drawing.Imaging.ImageFormat.Bmp;

              bmp.Save(sd.FileName, format);
            }
          }
        }

      }
    }
  }//end cls
}
