using System;
using System.Windows.Forms;
using DALVEREX.Genamo;
using System.IO;
using System.Collections.Generic;
using DALVEREX.DORROTRA.CAD;
using System.Text;

namespace DALVEREX.DORROTRA {
    /// <summary>
    /// Pastes entities from clipboard.
	/// 
	/// Pasting from an external application (such as Chrome) isn't possible due to security restrictions:
	/// https://answers.microsoft.com/en-us/ie/forum/all/clipboard-dataobject-getdata-returns-null-on-external/9d672c70-2561-43f9-bee3-cfb06cecf68c
	/// using User32.dll's functions could get the clipboard, but the splash screen needs to disposed first otherwise it blocks the clipboard.
    /// </summary>
    public class CommandPaste : IUserCommand 
	{
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey) 
		{
			name      = LTF.Paste;
			unique_id = "DALVEREX::CAD::Paste";
			shortkey  = new ShortCutEx(ShortKeys.Paste);
		}

        public void Execute() 
		{
			CoreAPI.GetDrawingOrExcept();
			CoreAPI.UnselectAll();

            Apply(Clipboard.GetDataObject());
		}

		/// <summary>
		/// Apply the insert from clipboard.
		/// </summary>
		/// <param name="setlastfile">When true this inserted file becomes the lastfile.</param>
        /// <param name="useImportCommand">When true use CommandImport. Currently only valid for use by the Platform.</param>
        public static void Apply(IDataObject di, bool setlastfile = false, bool useImportCommand = false)
		{
			// Set by a URL-format or ShieldUI drag item; once non-null, the loop inserts or
			// reports it and returns.
			string igf_file = null;

			List<string> fileNames = new List<string>();

            // try to see if a file has been copied
            foreach (string format in di.GetFormats())
			{
                // Case-insensitive prefix match so any URL format name variant is read the same
                // way.
                if ( format.ToUpper().StartsWith("UNIFORMRESOURCELOCATOR") )
                {
					
                    MemoryStream ms = di.GetData(format) as MemoryStream;
                    if (ms != null)
					{
						// The stream is read from its current position; the bytes are decoded
						// twice because the encoding is not known.
						byte[] ba = new byte[ms.Length];
						ms.Read(ba, 0, ba.Length);

						string unicode = Encoding.Unicode.GetString(ba);
						string ascii = Encoding.ASCII.GetString(ba);
						string path; //contains the file path
						// The ASCII reading wins only when it names an existing file; otherwise
						// the UTF-16 reading is used even if it names nothing.
						if (File.Exists(ascii.Split('\0')[0]))
						{
							path = ascii;
						}
						else
						{
							path = unicode;
						}

						// Remove all extra chars
						int length = path.IndexOf('\0');
						// Clipboard text is NUL-terminated; everything from the first NUL on is
						// dropped.
						if (length >= 0)
							path = path.Substring(0, length);

						igf_file = path;
					}	
				}
                else
                {
                    if( format.StartsWith("System.ShieldUI.SimpleDragDropItem") )
					{
						igf_file = di.GetData(format) as String;	
					}
                }	

                // Checked on every format, so the first format that yields a path ends the method
                // and FileDrop is never looked at.
                if( igf_file != null )
                {
                    if( File.Exists(igf_file) )
					{
						CoreAPI.Echo(LTF.SpecifyPoint + " <Return> = 0,0, <Backspace> = Exit : ");
						if (useImportCommand)
						{
							CommandImport.Apply(new string[] { igf_file });
						}
						else
						{
							CoreAPI.InsertFile(igf_file, Path.GetFileNameWithoutExtension(igf_file), null, true, true, setlastfile: setlastfile);
						}

						CoreAPI.EchoLine("");
						return;
					}
					else
					{
						// A path that does not exist also ends the paste; no other format is
						// tried.
						MessageBox.Show("File indicated does not exist: " + igf_file);
						return;
					}
				}
			}

			// try to see if a file was drag-dropped
			if (di.GetDataPresent(DataFormats.FileDrop))
			{
				string[] files = di.GetData(DataFormats.FileDrop) as string[];
				// Each file is handled on its own so one failure only echoes a message and the
				// rest still go in.
				foreach (string file in files)
				{
					try
					{
						if (CoreAPI.FindFileReaderForFile(file, true) != null)
						{
                            if (useImportCommand)
                            {
                                fileNames.Add(file);
                            }
                            else
                            {
                                CoreAPI.InsertFile(file, Path.GetFileNameWithoutExtension(file), null, true, true, true, true);
                            }
                        }
						else
						{
							// Files no reader accepts are passed to paste listeners one at a time,
							// wrapped as a single-file drop.
							SystemEvents.TriggerOnPaste(new DataObject(DataFormats.FileDrop, new string[] { file }));
						}
					}
					catch (Exception e)
					{
						CoreAPI.EchoLine(LTF.CannotInsertFile + ": " + file + ";" + e.Message + '.');
					}
				}

                // Importable files are collected and imported in one call after the loop; holding
                // Shift imports them as parts.
                if ( useImportCommand && fileNames.Count > 0 )
				{
					if (CoreAPI.IsShiftDown())
					{
						// Import as Part
						Cam2d2.CommandImportAsPart.Apply(fileNames.ToArray());
					}
					else
					{
						CommandImport.Apply(fileNames.ToArray());
					}
				}
            }
            else
            {
                // Data with neither a usable path nor a file drop is handed to paste listeners
                // unchanged.
                SystemEvents.TriggerOnPaste(di);
            }
		}
    }
}
