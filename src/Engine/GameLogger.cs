/*
 * Writes timestamped log lines to a per-day text file under Unity's persistent data path, and also
 * hands info and error lines to Request. The constructor opens the file once. Log, LogWarn and
 * LogError then each append one line through the shared writer and flush it, and the finalizer
 * closes the writer and the stream.
 */
using System;
using System.IO;
using UnityEngine;

namespace Engine
{
    public class GameLogger : IRecord
    {
        private FileStream mFile ;
        private BinaryWriter mFileWriter ;
        private string nowTime;
        private string url = "/writedata.asp";
        private string platform = string.Empty;
        private string mGameName = "pellador";
        
        public GameLogger()
        {
            nowTime = DateTime.Now.ToString("yyyy-MM-dd");
            DateTime mDt = DateTime.Now;
            string dir = Application.persistentDataPath + "/logs/";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // FileMode.Append creates the file when it is absent and keeps earlier content, so
            // every logger made on the same calendar day writes into one file named after that
            // date.
            mFile = new FileStream(dir + mGameName + "_Log_" + mDt.ToString("yyyy-MM-dd") + ".txt", FileMode.Append);
            mFileWriter = new BinaryWriter(mFile);
        }
        
        /// <summary>
        /// Writer and stream are closed only when running as a Windows player or in the Windows
        /// editor; on other platforms the finalizer leaves them as they are.
        /// </summary>
        ~GameLogger()
        {
            if ( Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.WindowsEditor )
            {
                if (null != mFileWriter)
                {
                    mFileWriter.Close();
                    mFileWriter = null;
                }
                if( null != mFile )
                {
                    mFile.Close();
                    mFile = null;
                }
            }
        }
        
        public void Log(string msg)
        {
            Request("[INFO:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") + "]" + msg);
            
            if (null != mFileWriter)
            {
                // The char[] overload of BinaryWriter writes the encoded characters with no length
                // prefix, so the file stays readable text; "\r\n" ends each entry, and Flush puts
                // the line on disk before the method returns.
                mFileWriter.Write(("[INFO:"+ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") +"]" + msg + "\r\n").ToCharArray());
                mFileWriter.Flush();
            }
        }
        public void LogWarn(string msg)
        {
            if( null != mFileWriter )
            {
                mFileWriter.Write(("[WARN:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") + "]" + msg + "\r\n").ToCharArray());
                mFileWriter.Flush();
            }
        }
        public void LogError(string msg)
        {
            Request("[ERROR:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") + "]" + msg);
            if (null != mFileWriter)
            {
                mFileWriter.Write(("[ERROR:"+ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") +"]" + msg + "\r\n").ToCharArray());
                mFileWriter.Flush();
            }
        }

        public void Request(string content)
        {
        }
    }
}
