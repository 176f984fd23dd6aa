/*
 * Holds plain data fields with a file, name, unique id, image and callback; the three strings
 * start from ad.ajm.dkb(), while Img and Callback stay null until assigned.
 */
using System;
using System.Drawing;

namespace DALVEREX.DORROTRA
{
  public class DllAPIInfo
  {
    public string File = ad.ajm.dkb();
    public string Name = ad.ajm.dkb();
    public string UniqueId = ad.ajm.dkb();
    public Image Img;
    public Action Callback;
  }
}
