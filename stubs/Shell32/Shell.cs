// Stand-in for the Windows Shell COM library (Shell32), which exists only on Windows.
// It holds the members Common.Tools.WindowsApi calls: Shell.NameSpace, Folder.ParseName and
// Folder.GetDetailsOf. Of the detail columns only 27 (duration) is answered, and only for
// WAV files, from their RIFF header; every other column or file gives an empty string.
using System;
using System.IO;
using System.Text;

namespace Shell32
{
    public class Shell
    {
        public Folder NameSpace(object dir)
        {
            string path = Convert.ToString(dir);
            return Directory.Exists(path) ? new Folder(path) : null;
        }
    }

    public class Folder
    {
        private readonly string path;

        internal Folder(string path)
        {
            this.path = path;
        }

        public FolderItem ParseName(string name)
        {
            string file = Path.Combine(path, name);
            return File.Exists(file) ? new FolderItem(file) : null;
        }

        public string GetDetailsOf(object item, int column)
        {
            FolderItem folderItem = item as FolderItem;
            if (column != 27 || folderItem == null)
            {
                return "";
            }
            double seconds = WavSeconds(folderItem.Path);
            // The duration is cut down to whole seconds before formatting, so 8.9 seconds reads
            // 00:00:08.
            return seconds < 0 ? "" : TimeSpan.FromSeconds(Math.Floor(seconds)).ToString(@"hh\:mm\:ss");
        }

        // 时长 = data块字节数 / 每秒字节数; 不是wav文件返回-1
        private static double WavSeconds(string file)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
            {
                if (reader.BaseStream.Length < 12 || Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                {
                    return -1;
                }
                reader.ReadInt32();
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                {
                    return -1;
                }
                int byteRate = 0;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    int size = reader.ReadInt32();
                    if (chunk == "fmt ")
                    {
                        byte[] fmt = reader.ReadBytes(size);
                        byteRate = BitConverter.ToInt32(fmt, 8);
                    }
                    else if (chunk == "data")
                    {
                        return byteRate > 0 ? (double)size / byteRate : -1;
                    }
                    else
                    {
                        reader.BaseStream.Seek(size, SeekOrigin.Current);
                    }
                }
                return -1;
            }
        }
    }

    public class FolderItem
    {
        internal FolderItem(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }
}
