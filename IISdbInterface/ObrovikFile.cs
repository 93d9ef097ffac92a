/*
 * Static helpers around System.IO that read, write, probe, move and delete files and directories.
 * Each catches exceptions so callers get a plain value back instead of a throw. Reads and writes
 * all use Encoding.Default, so text written here reads back the same way through GetFileData.
 * String getters return "" on failure, the writers return the exception message, bool methods
 * return false, and GetFileModifyTime falls back to the current time. Program writes its result
 * file through SetFileData.
 */
using System;
using System.IO;

namespace IIS_DB
{

    class ObrovikFile
    {
        /// <summary>
        /// A missing file and a read error both yield "", so callers cannot tell them apart from an
        /// empty file.
        /// </summary>
        public static string GetFileData(string strPath)
        {
            string strResult = "";
            if (!System.IO.File.Exists(strPath))
            {
                return strResult;
            }
            try
            {
                strResult = System.IO.File.ReadAllText(strPath, System.Text.Encoding.Default);
            }
            catch (System.Exception ex)
            {

            }
            return strResult;
        }

        /// <summary>
        /// Follows the same steps as GetFileData and returns the same result for every input.
        /// </summary>
        public static string GetFileDataEx(string strPath)
        {
            string strResult = "";
            if (!System.IO.File.Exists(strPath))
            {
                return strResult;
            }
            try
            {
                strResult = System.IO.File.ReadAllText(strPath, System.Text.Encoding.Default);
            }
            catch (System.Exception ex)
            {

            }
            return strResult;
        }

        /// <summary>
        /// When bAppend is true, empty data returns at once without touching the file. When bAppend
        /// is false, empty data still reaches WriteAllText, which creates or truncates the file to
        /// zero length. A null strData throws before the try. Returns "" on success or the
        /// exception message.
        /// </summary>
        public static string SetFileData(string strPath, string strData,bool bAppend=true)
        {
            string strResult = "";
            if(strData.Length==0 && bAppend)
            {
                return "";
            }
            try
            {
                if (bAppend)
                {
                    System.IO.File.AppendAllText(strPath, strData, System.Text.Encoding.Default);
                }
                else
                {
                    System.IO.File.WriteAllText(strPath, strData, System.Text.Encoding.Default);
                }                
            }
            catch (System.Exception ex)
            {
                return ex.Message;
            }
            return strResult;
        }

        /// <summary>
        /// Appends CRLF to strData. Unlike SetFileData, empty data is skipped in both modes, so
        /// overwriting with "" leaves the file as it was.
        /// </summary>
        public static string AddLineToFile(string strPath, string strData, bool bAppend=true)
        {
            string strResult = "";
            if (strData.Length == 0)
            {
                return "";
            }
            try
            {
                if (bAppend)
                {
                    System.IO.File.AppendAllText(strPath, strData + "\r\n", System.Text.Encoding.Default);
                }
                else
                {
                    System.IO.File.WriteAllText(strPath, strData + "\r\n", System.Text.Encoding.Default);
                }
            }
            catch (System.Exception ex)
            {
                return ex.Message;
            }
            return strResult;
        }

        /// <summary>
        /// Checks for a file first, then a directory: an existing file gives 1, an existing
        /// directory gives 2, and anything else, including an exception, gives 0.
        /// </summary>
        static public int CheckObjectType(string strPath)
        {
            int itype = 0;
            try
            {
                if (System.IO.File.Exists(strPath))
                {
                    itype = 1;
                }
                else
                {
                    if (System.IO.Directory.Exists(strPath))
                    {
                        itype = 2;
                    }
                }
            }
            catch (System.Exception ex)
            {


            }
            return itype;

        }

        /// <summary>
        /// Wraps File.Exists so any exception becomes false.
        /// </summary>
        static public bool IsFileExists(string strPath)
        {
            try
            {
                return System.IO.File.Exists(strPath);
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Wraps Directory.Exists so any exception becomes false.
        /// </summary>
        static public bool IsDirExists(string strPath)
        {
            try
            {
                return System.IO.Directory.Exists(strPath);
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the extension with its dot after trimming the input. For example, " C:\a\b.txt "
        /// gives ".txt". A name without an extension, or an invalid path, gives "".
        /// </summary>
        static public string GetFileExtension(string strFilePath)
        {
            String strFileExtend = "";
            try
            {
                FileInfo fino = new FileInfo(strFilePath.Trim());
                strFileExtend = fino.Extension;
            }
            catch
            {
            }

            return strFileExtend;
        }

        static public string GetFileDirPath(string strFilePath)
        {

            String strPath = "";
            try
            {
                FileInfo fino = new FileInfo(strFilePath.Trim());
                // Appends a backslash to the parent directory. For example, "C:\a\b.txt" gives
                // "C:\a\".
                strPath = fino.DirectoryName + "\\";
            }
            catch
            {
            }
            return strPath;
        }

        static public string GetFileNameFromPath(string strFilePath)
        {
            String strFileExtend = "";
            try
            {
                FileInfo fino = new FileInfo(strFilePath.Trim());
                strFileExtend = fino.Name;
            }
            catch
            {
            }
            return strFileExtend;
        }

        static public DateTime GetFileModifyTime(string strFilePath)
        {
            try
            {
                FileInfo fino = new FileInfo(strFilePath.Trim());
                return fino.LastWriteTime;
            }
            catch
            {
                // On an invalid path the current time is returned, so the result cannot be told
                // apart from a real timestamp.
                return System.DateTime.Now;
            }
        }

        static public string GetDirNameFromPath(string strFilePath)
        {
            if (string.IsNullOrEmpty(strFilePath))
            {
                return "";
            }
            try
            {
                // Name is the last path segment. For example, "C:\a\b" gives "b", whether or not
                // the directory exists.
                System.IO.DirectoryInfo dirFolder = new DirectoryInfo(strFilePath);
                return dirFolder.Name;
            }
            catch (System.Exception ex)
            {
            }
            return "";
        }
        static public bool CreateDirTree(string strDirPath)
        {
            if (System.IO.Directory.Exists(strDirPath))
            {
                return true;
            }
            try
            {
                System.IO.Directory.CreateDirectory(strDirPath);

            }
            catch (System.Exception ex)
            {

            }
            // Existence is checked again after the create attempt, so a swallowed exception still
            // shows up as false.
            if (System.IO.Directory.Exists(strDirPath))
            {
                return true;
            }
            return false;

        }
        public static bool RenameFile(string strFrom, string strTo, bool bCover = true)
        {
            if (!IsFileExists(strFrom))
            {
                return false;
            }
            try
            {
                // With bCover false and an existing target, returns false without moving.
                // Otherwise MoveTo overwrites according to bCover.
                if (IsFileExists(strTo) && !bCover)
                {
                    return false;
                }
                System.IO.FileInfo fi = new System.IO.FileInfo(strFrom);
                fi.MoveTo(strTo, bCover);
                return true;
            }
            catch
            {
                return false;
            }
        }
        static public void ClearOneDirectory(string path, string filter="*")
        {
            if (!IsDirExists(path))
            {
                return;
            }
            try
            {
                // Only files directly in path that match filter are deleted, and subdirectories
                // are left alone. The first failed delete stops the loop silently, so the
                // remaining files stay.
                string[] files = System.IO.Directory.GetFiles(path, filter);
                if (files.Length > 0)
                {
                    foreach (string fi in files)
                    {
                        System.IO.File.Delete(fi);
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
        }

        static public long GetFileLength(string strFilePath)
        {
            if (!IsFileExists(strFilePath))
            {
                // A missing file gives 0, the same as an empty file or a failed read.
                return 0;
            }
            try
            {
                System.IO.FileInfo fileInfo = new FileInfo(strFilePath);
                return fileInfo.Length;
            }
            catch (System.Exception ex)
            {

            }
            return 0;
        }

        /// <summary>
        /// Returns false both when the file is absent and when deletion fails.
        /// </summary>
        static public bool DeleteFile(string strFilePath)
        {
            if (!IsFileExists(strFilePath))
            {
                return false;
            }
            try
            {
                System.IO.File.Delete(strFilePath);
            }
            catch (System.Exception ex)
            {
                return false;
            }
            return true;
        }

        static public bool CreateFile(string strFilePath, string strContent="")
        {
            // An existing file counts as success, and strContent is not written to it.
            if (IsFileExists(strFilePath))
            {
                return true;
            }
            try
            {                
                StreamWriter wr = System.IO.File.CreateText(strFilePath);
                wr.Write(strContent);
                wr.Flush();
                wr.Close();
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
