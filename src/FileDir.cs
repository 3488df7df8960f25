using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;



namespace SyveZo
{
    public static class FileDir
    {
        /// <param name="dirPath">
        /// 생길 폴더 경로.</param>
        /// <remarks>
        /// 폴더 이미 존재시는 무시됨.</remarks>
        public static bool CreateDirectoryIfNotExist(string dirPath)
        {
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 파일의 크기(바이트)를 반환.
        /// </summary>
        /// <param name="filePath">
        /// 파일경로.</param>
        public static long GetFileSize(string filePath)
        {
            if (File.Exists(filePath) == false) return -1;

            try
            {
                FileInfo fi = new FileInfo(filePath);
                return fi.Length;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + filePath, "GetFileSize Error");
                return -1;
            }
            
        }

        /// <summary>
        /// 주어진 숫자를 사람이 읽기쉬운 파일사이즈 형태의 문자열 반환.
        /// </summary>
        /// <param name="nbytes">
        /// 바이트.</param>
        public static string GetFileSizeHuman(long nbytes)
        {
            string retStr = "0 Bytes";

            if (nbytes >= 1073741824) //공간이 기가바이트로 바뀔 시
            {
                retStr = string.Format("{0:##.##}", (double)nbytes / 1073741824) + " GB";
            }
            else if (nbytes >= 1048576) //공간이 메가바이트로 바뀔 시
            {
                retStr = string.Format("{0:##.##}", (double)nbytes / 1048576) + " MB";
            }
            else if (nbytes >= 1024) //공간이 킬로바이트로 바뀔 시
            {
                retStr = string.Format("{0:##.##}", (double)nbytes / 1024) + " KB";
            }
            else
            {
                retStr = nbytes.ToString() + " Bytes"; //바뀌는 공간이 없으면 Bytes로 표시
            }

            return retStr;
        }

        /// <summary>
        /// 주어진 파일경로의 파일에 내포해 있는 버전정보를 스트링 형태로 반환.
        /// </summary>
        /// <param name="sFilePath">
        /// 파일 경로</param>
        public static string GetFileVersion(string sFilePath)
        {
            try
            {
                return FileVersionInfo.GetVersionInfo(sFilePath).FileVersion;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return "";
            }
        }


        /// <summary>
        /// 폴더, 폴더내 파일, 폴더내 하위폴더,... 등 지정한 폴더의 파일 및 폴더 모두를 삭제할 수 있음. 단 주의해서 사용!
        /// </summary>
        /// <example>
        /// // 사용법: 비운행진료 폴더내의 모든 파일 및 폴더 삭제
        /// DeleteDirectory(System.AppDomain.CurrentDomain.BaseDirectory+"CBT대비\\Done");
        /// </example>
        public static void DeleteDirectory(string target_dir)
        {
            
            string[] files = Directory.GetFiles(target_dir);
            string[] dirs = Directory.GetDirectories(target_dir);

            foreach (string file in files)
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            Directory.Delete(target_dir, false);
        }

        /// <summary>
        /// 파일경로로 부터 파일을 읽어서 바이트[] 리턴.
        /// </summary>
        /// <param name="_filePath">
        /// 가져올 파일 경로.</param>
        /// <param name="_errMessage">
        /// 에러 발생시 사유 메시지 string.empty면 성공, 그외 에러사유 메시지.</param>
        /// <param name="_maxFileSize">
        /// 체크할 최대 용량. 0이면 체크하지 않는다.</param>
        /// <returns></returns>
        public static byte[] ReadFileAllBytes(string _filePath, out string _errMessage, long _maxFileSize = 0)
        {
            _errMessage = string.Empty;

            if (!File.Exists(_filePath))
            {
                _errMessage = string.Format("파일을 찾을 수 없습니다.\n{0}", _filePath);
                return null;
            }


            if (_maxFileSize != 0)
            {
                FileInfo fi = new FileInfo(_filePath);

                if (fi.Length > _maxFileSize || fi.Length < 0)
                {
                    _errMessage = string.Format("파일 용량이 너무 큽니다.\n최대 {0} 까지 가능합니다.\n\n{1}", GetFileSizeHuman(_maxFileSize), _filePath);
                    return null;
                }
            }

            return File.ReadAllBytes(_filePath);
        }
    }
}
