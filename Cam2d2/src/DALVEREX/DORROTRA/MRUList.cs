/*
 * Keeps a recent-files list for a menu item. Entries are stored one per line in a file under
 * CoreAPI.PathDataNoDebug, oldest first. The drop-down is rebuilt from that file each time it
 * opens, newest first. Each item opens its file on click, offers removal on right click, and on
 * hover shows an owner-drawn tooltip with a preview image and version text. Previews are held per
 * path in a cache, and the tooltip is disposed and rebuilt whenever the drop-down or the toolbar
 * menu hides.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA.RPTools;
using Turtle;

namespace DALVEREX.DORROTRA
{
    public class MRUList
    {
        static readonly string MRUFILENAME = ad.ajm.xjx();

        class MRUListFile
        {
            public List<string> GetList()
            {
                return LoadMRUListFile();
            }

            /// <summary>
            /// Removes the first matching line and rewrites the whole file.
            /// </summary>
            public void Remove(string item)
            {
                var list = LoadMRUListFile();
                list.Remove(item);
                File.WriteAllLines(MRUPath(), list.ToArray());
            }

            /// <summary>
            /// Moves file to the end, so a re-opened file becomes the newest without duplicates,
            /// and drops the oldest entry when the list exceeds 25; e.g. adding a 26th distinct
            /// file removes the first line.
            /// </summary>
            public void AddToMRU(string file)
            {
                List<string> mru_list = LoadMRUListFile();
                mru_list.Remove(file);
                mru_list.Add(file);
                int maxsize = 25;
                if (mru_list.Count > maxsize)
                    mru_list.RemoveAt(0);
                File.WriteAllLines(MRUPath(), mru_list.ToArray());
            }

            /// <summary>
            /// A missing file reads as an empty list.
            /// </summary>
            private List<string> LoadMRUListFile()
            {
                List<string> mru_list = new List<string>();
                string path = MRUPath();
                if (File.Exists(path))
                    mru_list.AddRange(File.ReadAllLines(path));
                return mru_list;
            }

            static private string MRUPath()
            {
                return CoreAPI.PathDataNoDebug + MRUFILENAME;
            }
        }

        MRUListFile listfile;

        MRUToolTip previewtooltip;

        // a little class that contains a cache with the preview info for each file in the MRU lsit
        class PreviewInfoCache
        {
            /// <summary>
            /// Maps a file path to its preview image and version text.
            /// </summary>
            Cache<string, Pair<Image, string>> previewInfo;
            Bitmap NoPreviewImage = null;
            
            public PreviewInfoCache ()
            {
                // The lambda builds one entry. It asks the reader found for the path for a
                // preview, and falls back to the shared placeholder when the file is absent, no
                // reader is found or the reader returns no image. versioninfo starts as
                // ad.ajm.dkb() and may be filled by the reader.
                previewInfo = new Cache<string, Pair<Image, string>>(
                    (string filepath) =>
                {
                    Image newimage = null;
                    string versioninfo = ad.ajm.dkb();

                    if (CoreAPI.FileExists(filepath, 1000))
                    {
                        IFileReader reader = CoreAPI.FindFileReaderForFile(filepath, true);

                        // try open the file with a reader that is known to be able to read the file
                        if (reader != null)
                        {
                            Image img = reader.GetPreviewImage(filepath, ref versioninfo);
                            if (img != null)
                                newimage = img;
                        }
                    }

                    if (newimage == null)
                        newimage = GetNoPreviewImage();

                    return new Pair<Image, string>(newimage, versioninfo);
                });
            }

            float TextWidth(Graphics g, Font font, string text)
            {
                return g.MeasureString(text, font).Width;
            }

            /// <summary>
            /// Creates one placeholder on first need and shares it across all entries, so
            /// GetPreviewImage can recognise it by reference.
            /// </summary>
            Image GetNoPreviewImage()
            {
                if (NoPreviewImage == null)
                    NoPreviewImage = CreateNoPreviewBitmap();
                return NoPreviewImage;
            }

            Bitmap CreateNoPreviewBitmap()
            {
                // The bitmap is exactly the text size, so the centring offsets come to zero.
                Size textsize = TextRenderer.MeasureText(LTF.NoPreview, SystemFonts.DefaultFont);
                Bitmap image = new Bitmap(textsize.Width, textsize.Height);
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.Clear(SystemColors.Info);
                    g.DrawString(LTF.NoPreview, SystemFonts.DefaultFont,
                        SystemBrushes.InfoText, image.Width / 2 - textsize.Width / 2, image.Height / 2 - textsize.Height / 2);
                }

                return image;
            }

            /// <summary>
            /// nopreview is true only when the cached image is the shared placeholder itself.
            /// </summary>
            public Image GetPreviewImage(string hoverpath, ref string versioninfo, out bool nopreview)
            {
                var noversioninfo = previewInfo[hoverpath];
                versioninfo = noversioninfo.Second;
                nopreview = (noversioninfo.First == NoPreviewImage);
                return noversioninfo.First;
            }
        }

        class MRUToolTip
        {
            // lets us check the window & assign it to the correct owner
            RPToolBar toolbar;
            ToolTip tt;
            string previewfilepath;

            // We need to keep this, because the 'Draw' event only receives the image path, and not the actual image
            PreviewInfoCache previewImages = new PreviewInfoCache();

            public MRUToolTip( RPToolBar toolbar )
            {
                this.toolbar = toolbar;
                CreateToolTip( toolbar );

                // Hides the tooltip whenever the toolbar's menu hides.
                toolbar.MenuHidden += (s, e) =>
                    {
                        Disappear();
                    };
            }

            void CreateToolTip(RPToolBar toolbar)
            {
                tt = new ToolTip();
                tt.OwnerDraw = true;
                string versioninfo = ad.ajm.dkb();
                Image image = null;
                // Popup runs before Draw and stores image and versioninfo in the captured locals
                // that Draw paints. It sizes the tooltip to the image plus a pad on each side: 2
                // pixels for the placeholder, otherwise 1.5 font heights to leave room for the
                // version line. E.g. a 200x150 image with a 12 pixel font gives pad 18 and a
                // 236x186 tooltip.
                tt.Popup += (s, e) =>
                    {
                        if ( previewfilepath == null )
                            return;
                        bool nopreview;
                        image = previewImages.GetPreviewImage(previewfilepath, ref versioninfo, out nopreview);
                        Size size = image.Size;
                        int pad = nopreview ? 2 : (int)(toolbar.Font.Height * 1.5f);
                        e.ToolTipSize = new Size(size.Width + pad * 2, size.Height + pad * 2);
                    };

                // see http://msdn.microsoft.com/en-us/library/ms229644(v=vs.80).aspx
                // for guidance on how to render a tooltip (in OwnerDraw mode)
                tt.Draw += (s, e) =>
                    {
                        if (previewfilepath == null)
                            return;
                        Graphics g = e.Graphics;
                        Color topcolor = Color.White;
                        Color botcolor = SystemColors.Info;
                        var backgradient = new System.Drawing.Drawing2D.LinearGradientBrush(Point.Empty, new Point(0, e.Bounds.Height), topcolor, botcolor);
                        g.FillRectangle(backgradient, e.Bounds);
                        g.DrawRectangle(Pens.Black,
                            new Rectangle(0, 0, e.Bounds.Width - 1, e.Bounds.Height - 1));

                        Font font = toolbar.Font;
                        // Centres the image within the tooltip bounds.
                        g.DrawImage(image,
                            e.Bounds.Width / 2 - image.Width / 2,
                            e.Bounds.Height / 2 - image.Height / 2,
                            image.Width,
                            image.Height);

                        SizeF textsize = e.Graphics.MeasureString(versioninfo, font);
                        // Version text is centred horizontally and sits 1.5 font heights above the
                        // bottom edge, inside the bottom pad.
                        g.DrawString(versioninfo, font,
                            new SolidBrush(SystemColors.InfoText),
                            new PointF((e.Bounds.Width - textsize.Width) / 2, e.Bounds.Height - font.Height * 1.5f));
                    };
            }

            /// <summary>
            /// Stores the path first because Popup and Draw read only previewfilepath; the tooltip
            /// is shown relative to the toolbar.
            /// </summary>
            public void Show( string filepath, IWin32Window parent_window, Point relative_position)
            {
                Debug.Assert(parent_window != null);
                previewfilepath = filepath;
                tt.Show(ad.ajm.ibo(), toolbar, relative_position);
            }

            public void Disappear()
            {
                // Disposing also removes any tip currently shown.
                tt.Dispose();

                // once the tooltip is disposed it is useless, create a new one
                CreateToolTip(toolbar);
            }
        }

        ToolStripMenuItem gui_parent;
        RPTools.RPToolBar toolbar;

        /// <summary>
        /// Items are rebuilt on every DropDownOpening, so changes to the file appear the next time
        /// the menu opens.
        /// </summary>
        public MRUList(ToolStripMenuItem parent, RPTools.RPToolBar toolbar)
        {
            listfile = new MRUListFile();

            previewtooltip = new MRUToolTip(toolbar);

            gui_parent = parent;

            // wire up the tooltips
            gui_parent.DropDownClosed += (s, e) =>
                {
                    previewtooltip.Disappear();
                };

            this.toolbar = toolbar;
            gui_parent.DropDownOpening += new EventHandler(gui_parent_DropDownOpening);
        }

        void gui_parent_DropDownOpening(object sender, EventArgs e)
        {
            PopulateMRUListGUI();
        }

        /// <summary>
        /// The stored list is oldest first, so it is reversed to show the newest at the top.
        /// </summary>
        public void PopulateMRUListGUI()
        {
            ClearMRUListGUI();
            List<string> recents = listfile.GetList();
            recents.Reverse();
            foreach (string recentfile in recents)
                AddRecentFileToGUI(recentfile);
        }

        public void AddToMRU(string fname)
        {
            listfile.AddToMRU(fname);
        }

        void ClearMRUListGUI()
        {
            gui_parent.DropDownItems.Clear();
        }

        // the actual recent file shown
        void AddRecentFileToGUI(string recentfile)
        {
            ToolStripItem item = gui_parent.DropDownItems.Add(recentfile);
            
            // gray out file if file doesn't exist
            if (!CoreAPI.FileExists(recentfile, 50))
                item.ForeColor = Color.Gray;

            item.MouseDown += new MouseEventHandler((object sender, MouseEventArgs eventargs) =>
                {
                    // A right click hides the toolbar's left menu before the confirmation box; on
                    // Yes, both the menu item and the stored entry are removed.
                    if (eventargs.Button == MouseButtons.Right)
                    {
                        toolbar.SystemButton.LeftMenu.Hide();
                        if (MessageBox.Show(
                            LTF.RemoveFromList +
                            '\"' + Path.GetFileName(item.Text) + '\"' + LTF.AreYouSure,
                            ad.ajm.dkb(), MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            ToolStripItem s = sender as ToolStripItem;
                            gui_parent.DropDownItems.Remove(s);
                            s.Dispose();
                            listfile.Remove(recentfile);
                        }
                    }
                });

            item.Click += new EventHandler((object sender, EventArgs eventargs) =>
                {
                    CommandOpen.Apply(recentfile, true, false, true, true);
                });

            item.MouseHover += new EventHandler((object sender, EventArgs eventargs) =>
                {
                    string path = (sender as ToolStripItem).Text;
                    // Places the tooltip 40 pixels right of and below the cursor, converted from
                    // screen to main form client coordinates.
                    Point location = new Point(Cursor.Position.X + 40, Cursor.Position.Y + 40);
                    location = Program.MainForm.PointToClient(location);
                    previewtooltip.Show(path, toolbar, location);
                });
        }

        /// <summary>
        /// Adds an item with fixed text from ad.ajm.hyl().
        /// </summary>
        internal void AddDummyItem()
        {
            gui_parent.DropDownItems.Add( ad.ajm.hyl() );
        }
    }
}
