/*
 * Reads drawings from .dig files, which are XML text that may be gzip-compressed, and extracts
 * preview data for a file-open dialog. Both ReadStream and GetPreviewImage first sniff the gzip
 * signature and, when it is found, decode through a GZipStream before handing the XML to DIGFileIO
 * or XmlDocument. GetPreviewImage gathers info strings in a fixed order: save date, unit system,
 * material name, then one comma-joined entry of material status, thickness and quality. The unit
 * system it detects decides how TryAppendXmlText formats the thickness. The two GetMaterial
 * overloads read material data from either a raw XML document or a loaded Drawing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ad;
using System.Xml;
using System.Xml.Serialization;
using Turtle;
using System.IO;

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// .digファイルから図面データを読み込むクラス
	/// </summary>
	/// <remarks>
	/// テキストでセーブされたファイルから、コントロールへ読み込むものです。
	/// </remarks>
	public class FileReaderDIG : IFileReader
	{
		/// <summary>
		/// Peeks at the first two bytes and rewinds, so the stream must be seekable. An empty or
		/// one-byte stream gives -1 from ReadByte and so counts as uncompressed.
		/// </summary>
		private bool IsCompressedDIG(Stream stream)
		{
			long curpos = stream.Position;
			int a = stream.ReadByte();
			int b = stream.ReadByte();
			stream.Position = curpos;
			if (a == 0x1f && b == 0x8b)	// gzip signature
				return true;
			return false;
		}
		private bool IsCompressedDIG(string filename)
		{
			// Opens the file only for the sniff and closes it before returning, so callers reopen
			// it to read.
			FileStream fs = System.IO.File.OpenRead(filename);
			bool ret = IsCompressedDIG(fs);
			fs.Close();
			return ret;
		}

		public void ReadStream(Stream stream, Drawing target,
			Genamo.LinkListNode<BlockDefinition> rootblock,
			ref Genamo.Extents2d viewextents, out Genamo.Point2d insbase, bool readvariables)
		{
			// The peek rewinds, so both branches start reading at the caller's original position.
			if(IsCompressedDIG(stream))
			{
				// The GZipStream is built without leaveOpen, so disposing it here also closes the
				// caller's stream.
				using (System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Decompress))
				{
					DIGFileIO.LoadDrawing(gz, target, rootblock, ref viewextents, out insbase, readvariables);
				}
			}
			else
			{
				DIGFileIO.LoadDrawing(stream, target, rootblock, ref viewextents, out insbase, readvariables);
			}
		}

		/// <summary>
		/// 対応しているフォーマットを教える
		/// </summary>
		public void GetSupportedFormats(List<DrawingFormat> datas)
		{
			datas.Add(new DrawingFormat(xio.BST_FORMAT_NAME, xio.BST_FORMAT_EXTENSION, typeof(FileReaderDIG)));
		}

		/// <summary>
		/// 指定ファイルのプレヴュー画像を取得する．
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="extrainfo">図面設定用のパネルに表示したい情報があれば追加する</param>
		/// <returns></returns>
		public System.Drawing.Image GetPreviewImage(string filename, ref string extrainfo)
		{
            // Stays null if the file has no image data or the image is not a bitmap, yet the info
            // text is still gathered and returned through extrainfo.
            System.Drawing.Bitmap result = null;
            List<string> infostrings = new List<string>();
            bool metric_drawing = true;

            try
            {
	            XmlDocument doc;
	            if (IsCompressedDIG(filename))
	            {
	                FileStream fs = System.IO.File.OpenRead(filename);
	                using (System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(fs, System.IO.Compression.CompressionMode.Decompress))
	                {
	                    try
	                    {
	                    	doc = new XmlDocument();
							doc.Load (gz);
	                    }
	                    catch
	                    {
	                    	// A corrupt compressed file returns null before extrainfo is touched.
	                    	return null;
	                    }
	                }
	            }
	            else
	            {
	                doc = new XmlDocument();
					doc.Load(filename);
	            }
	            {
	            	XmlNode preview_node = doc.DocumentElement [dig.IMAGE];
	            	if(preview_node != null)
	            	{
	            		XmlNode node = preview_node [dig.IMAGE_DATA];
	            		if(node != null)
	            		{
							System.IO.MemoryStream ms = new System.IO.MemoryStream(Convert.FromBase64String(node.InnerText));
							System.Drawing.Image img = System.Drawing.Image.FromStream(ms);
							// Copying into a new Bitmap detaches it from the MemoryStream, which
							// Image.FromStream needs kept alive, so the source image and stream
							// can be released right after.
							result = img is System.Drawing.Bitmap ? new System.Drawing.Bitmap(img) : null;
							img.Dispose();
							ms.Close();
	            		}
						XmlNode year = preview_node [dig.IMAGE_YEAR];
						XmlNode month = preview_node [dig.IMAGE_MONTH];
						XmlNode day = preview_node [dig.IMAGE_DAY];
						XmlNode weekday = preview_node [dig.IMAGE_WEEKDAY];
						XmlNode time = preview_node [dig.IMAGE_TIME];
						// Year, month, day and weekday must all be present; the time part is
						// optional and becomes an empty string when missing.
						if(year != null && month != null && day != null && weekday != null)
						{
						    string yearstring = year.InnerText;
						    int yearvalue;
						    // Only values below 100 get 2000 added, so "23" becomes "2023". Text
						    // that does not parse is shown unchanged.
						    if (int.TryParse(year.InnerText, out yearvalue))
						    {
						        if (yearvalue < 100)
						        {
						            // 何故か年がYY表記の時がある
						            yearvalue += 2000;
						            yearstring = yearvalue.ToString();
						        }
						    }
	            			string s = TL.FileInfo2 + yearstring + Strings.ADYearSeparator + month.InnerText + Strings.ADYearSeparator + (time != null ? time.InnerText : Strings.EmptyString);
	            			infostrings.Add(s);
						}
	            	}

                    // Without a metric node, or when its text is not an integer, no unit entry is
                    // added and metric_drawing stays true.
                    XmlNode unit = doc.DocumentElement[dig.SYSTEMVARIABLES];            
                    if (unit != null)
                    {
                        XmlNode metricnode = unit[dig.METRIC];
                        int metric;
                        if(metricnode != null && int.TryParse(metricnode.InnerText, out metric)) 
                        {
                            if (metric == 0)
                            {
                                infostrings.Add(LTF.Metric);
                                metric_drawing = true;
                            }
                            else if (metric == 1)
                            {
                                infostrings.Add(LTF.Imperial);
                                metric_drawing = false;
                            }
                            else
                            {
                                // Any code other than 0 or 1 is shown as N/A and treated as metric
                                // for thickness formatting.
                                infostrings.Add ("N/A");
                                metric_drawing = true;
                            }
                            
                        }                       
                    }

                    XmlNode material = doc.DocumentElement [dig.MATERIAL];
                    if (material != null)
                    {
                        // The material name becomes its own info entry, separate from the joined
                        // status, thickness and quality line.
                        TryAppendXmlText(infostrings, material, dig.MATERIAL_NAME);

                        List<string> materiallist = new List<string>();
                        TryAppendXmlText(materiallist, material, dig.MATERIAL_STATUS);
                        TryAppendXmlText(materiallist, material, dig.MATERIAL_THICK, true, metric_drawing);
                        TryAppendXmlText(materiallist, material, dig.MATERIAL_QUALITY);

                        if (materiallist.Count > 0)
                        {
                            infostrings.Add(string.Join(Strings.CommaSpace, materiallist.ToArray()));
                        }
                    }
                }

				// Existing text from the caller is kept and the new entries are appended after one
				// more separator. This runs only when no exception occurred.
				if(extrainfo == null)
					extrainfo = string.Join(dig.INFOSTRING_SEPRATOTR, infostrings.ToArray());
				else
					extrainfo = extrainfo + dig.INFOSTRING_SEPRATOTR + string.Join(dig.INFOSTRING_SEPRATOTR, infostrings.ToArray());
			}
			catch (System.Exception)
			{
			    // Any failure, including a bad Base64 image or malformed XML, yields null and
			    // leaves extrainfo unchanged.
			    return null;
			}

 			return result;
		}

		/// <summary>
		/// Returns true only when the status, quality and thickness elements all exist. The name
		/// output is taken from the status element, not from a separate name element.
		/// </summary>
		internal static bool GetMaterial(XmlDocument digdoc, out string name, out string quality, out double thickness)
		{
			name = quality = null;
			thickness = -1;
			XmlNode material = digdoc.DocumentElement [dig.MATERIAL];
			if(material != null)
			{
				XmlNode nameNode = material [dig.MATERIAL_STATUS];
				XmlNode qualityNode = material [dig.MATERIAL_QUALITY];
				XmlNode thicknessNode = material [dig.MATERIAL_THICK];
				if (nameNode != null
					&& thicknessNode != null
					&& qualityNode != null)
				{
					name = nameNode.InnerText;
					quality = qualityNode.InnerText;
					double temp;
					// Thickness is parsed with invariant culture, so "1.5" works in any locale.
					// Unparsable text gives -1 but still returns true.
					if (double.TryParse(thicknessNode.InnerText, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out temp))
					{
					    thickness = temp;
					}
					else
					{
						thickness = -1;
					}
						
					return true;
				}
				return false;
			}
            return false;
		}

		/// <summary>
		/// Returns true only when the drawing holds a CAMVariables object under its static name
		/// with Mat2 set. Otherwise the outputs keep their null and -1 defaults.
		/// </summary>
		internal static bool GetMaterial(Drawing digdoc, out string name, out string quality, out double thickness)
		{
		    name = null;
            quality = null;
            thickness = -1;
		    object temp;
		    if (digdoc.DrawingObjects.TryGetValue(Cam2d2.CAMVariables.static_name, out temp))
		    {
		        var camvariables = temp as Cam2d2.CAMVariables;
		        if (camvariables != null && camvariables.Mat2 != null)
		        {
		            name = camvariables.Mat2.Name;
		            quality = camvariables.Mat2.SelectedQuality.Name;
		            thickness = camvariables.Mat2.Thickness;
                    return true;
		        }
		    }
		    return false;
		}

        /// <summary>
        /// 汎用ツール
        /// </summary>
        /// <param name="infostrings"></param>
        /// <param name="node"></param>
        /// <param name="key"></param>
        /// <param name="convertLinearUnits">数字は単位用の数字として変換を試みる</param>
        /// <param name="metric"></param>
        private void TryAppendXmlText(List<string> infostrings, XmlNode node, string key, bool convertLinearUnits = false, bool metric = true)
        {
            // A missing element adds nothing, so the list length depends on which children exist.
            XmlElement e = node[key];
            if (e != null)
            {
                string str = e.InnerText;
                if (convertLinearUnits)
                {
                    double value;
                    // Stored values are taken as millimetres. Text that does not parse is appended
                    // unchanged.
                    if (double.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                    {
                        if(!metric)
                            value = UnitConverter.Convert(value, UnitType.Millimeter, UnitType.Inch);
                            
                        // Metric uses 2 decimals and imperial 3, each followed by the unit symbol.
                        // For example, 25.4 mm in an imperial drawing converts to 1 inch and is
                        // formatted with 3 decimals plus the inch symbol.
                        str = Format.RealToString(value, metric ? 2 : 3, false) + UnitConverter.GetLogic(metric ? UnitType.Millimeter : UnitType.Inch).Symbol;   
                    }
                }
                infostrings.Add(str);
            }
        }
        
        public FileReaderDIG()
        {
        }


    }
}
