using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace SyveZo.DB
{
    internal class DbSqlLogWriter
    {
        #region Field
        private SqlLogWriteType m_writeLogType;
        private bool m_isEncrypt;

        private string m_Log1FilePath;              // 실행완료된 쿼리 로그파일(수정쿼리만)
        private string m_Log2FilePath;              // 실행완료된 쿼리 로그파일(전체쿼리)
        private string m_Log3FilePath;              // 실행완료된 쿼리 로그파일(느린쿼리)

        private TimeSpan m_slowQueryTime;
        #endregion


        #region Class Method
        ///<param name="_logType">FULL_LOG 이면 전기록저장, SLOW_LOG 이면 실행시간이 기준시간 초과 여부 검사</param>
        ///<param name="_slowTimeSec">슬로우쿼리 판단 기준시간(초)</param>
        public void Init(SqlLogWriteType _logType, int _slowTimeSec, bool _isEncrypt)
        {
            if (m_writeLogType != SqlLogWriteType.NONE) return;  // 중복 초기화 방지

            m_writeLogType = _logType;
            if (m_writeLogType == SqlLogWriteType.NONE) return; // 로그 기록 안할 경우 여기서 초기화 종료

            m_isEncrypt = _isEncrypt;

            string logDir, LogFileName;

            //  - 저장형식: Log/SqlLog/년-월/년-월-일.dat 2010-06-02.dat

            // 로그파일명         2010-02-28_slow.dat , 2010-02-28.dat , 2010-02-28_full.dat
            LogFileName = DateTime.Today.ToString("yyyy-MM-dd");

            // 로그폴더명
            logDir = AppDomain.CurrentDomain.BaseDirectory + "\\Log\\SqlLog\\" + LogFileName.Substring(0, 7);
            
            // 로그파일의 분류별 Fullpath 명
            m_Log1FilePath = String.Format(@"{0}\{1}.dat", logDir, LogFileName);
            m_Log2FilePath = String.Format(@"{0}\{1}_full.dat", logDir, LogFileName);
            m_Log3FilePath = String.Format(@"{0}\{1}_slow.dat", logDir, LogFileName);

            FileDir.CreateDirectoryIfNotExist(logDir);
            m_slowQueryTime = new TimeSpan(0, 0, _slowTimeSec); 


            // *** 1년이 넘는 로그 폴더 삭제 ***
            
            string oldFolder = AppDomain.CurrentDomain.BaseDirectory + "\\Log\\SqlLog\\" + DateTime.Today.AddYears(-1).ToString("yyyy-MM");

            if (Directory.Exists(oldFolder) == true)
            {
                FileDir.DeleteDirectory(oldFolder);
            }

        }

        // 파라미터
        // _isModifiedSql: 로그확인시 insert,delete,update 쿼리는 빨간색으로 처리하기 위해 구분 처리 용도.
        public void Write(string _sql, string _result, TimeSpan _elapsed_time, bool _isModifiedSql)
        {
            int resultCode; // 슬로우쿼리 로그파일에 쓸지 여부

            if (m_slowQueryTime.TotalSeconds == 0)
            {
                resultCode = -1;   
            }
            else
            {
                resultCode = _elapsed_time.CompareTo(m_slowQueryTime);
            }
            

            if (m_writeLogType == SqlLogWriteType.NONE) return; // 저장로그 안함

            if (_isModifiedSql == false && m_writeLogType != SqlLogWriteType.FULL_LOG && resultCode<0) return;


            // Real Caller (Who cause this function executed)
            StackTrace st = new StackTrace();
            StackFrame sf = st.GetFrame(1);
            string methodName = sf.GetMethod().Name;                                    // 캘러 함수면

            string strInfo;
            
            if (_result != string.Empty)
            {
                strInfo = String.Format("{0}\t{1}\t{2}\t{3};\t -> {4}", DateTime.Now.ToString("HH:mm:ss"),
                                              _elapsed_time.TotalSeconds.ToString("0.000"), methodName, _sql, _result);
            }
            else
            {
                strInfo = String.Format("{0}\t{1}\t{2}\t{3}", DateTime.Now.ToString("HH:mm:ss"),
                                              _elapsed_time.TotalSeconds.ToString("0.000"), methodName, _sql);
            }


            if (m_isEncrypt) 
                strInfo = Crypto.EncryptDES(strInfo, "PLACEHDR");
            
            strInfo += Environment.NewLine;

            if (_isModifiedSql == true)
            { // 1번 로그 파일
                System.IO.File.AppendAllText(m_Log1FilePath, strInfo, System.Text.Encoding.UTF8);
            }

            if (m_writeLogType == SqlLogWriteType.FULL_LOG)
            { // 2번 로그 파일
                System.IO.File.AppendAllText(m_Log2FilePath, strInfo, System.Text.Encoding.UTF8);
            }

            if (resultCode >= 0)
            {   // 3번 로그 파일
                System.IO.File.AppendAllText(m_Log3FilePath, strInfo, System.Text.Encoding.UTF8);
            }
        }
        #endregion
    }
}
