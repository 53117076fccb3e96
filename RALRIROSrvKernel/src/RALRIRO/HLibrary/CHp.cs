/*
 * Wraps a session with a HASP key through the Aladdin.HASP library. Each constructor first logs
 * in, either to the default feature or to the feature numbered num. It then reads the key's main
 * file into MainBytes and parses the haspid from the session's key-info XML into Hpid. Both reads
 * depend on the login, so that order is required, and a failed login throws from the constructor.
 */
using System;
using System.Xml;

using Aladdin.HASP;

namespace RALRIRO.HLibrary
{
    public class CHp
    {
        /// <summary>
        /// Session handle; each Log call replaces it with a new Hasp object.
        /// </summary>
        protected Hasp hp;

        /// <summary>
        /// Null when the session or the main file is not logged in, because GetMain returns null in
        /// that case.
        /// </summary>
        private Byte[] mainBytes;

        protected Int32 hpid;

        /// <summary>
        /// для получения
        /// </summary>
        public byte[] MainBytes
        {
            get { return mainBytes; }
        }

        /// <summary>
        /// для получения
        /// </summary>
        public Int32 Hpid
        {
            get { return hpid; }
        }

        FeatureOptions options = FeatureOptions.Default;

        public CHp()
        {
            Log();

            mainBytes = this.GetMain();

            hpid = Convert.ToInt32(this.SessionInfo("hasp_info/keyspec/hasp/haspid"));
        }

        public CHp(int num)
        {
            Log(num);

            mainBytes = this.GetMain();

            hpid = Convert.ToInt32(this.SessionInfo("hasp_info/keyspec/hasp/haspid"));
        }

        /// <summary>
        /// метод логинит нужный домен ключа
        /// </summary>
        public void Log()
        {
            HaspFeature feature = HaspFeature.ProgNumDefault;

            feature.SetOptions(options, FeatureOptions.Default);

            hp = new Hasp(feature);

            //аутентификация ключа для определенного дзеролокатора(vendor code)
            HaspStatus status = hp.Login(VendorCode.Code);
            if (status != HaspStatus.StatusOk)
            {
                throw new Exception("Не найден ключ");
            }
        }

        public void Log(int num)
        {
            HaspFeature feature = HaspFeature.FromProgNum(num);

            feature.SetOptions(options, FeatureOptions.Default);

            hp = new Hasp(feature);

            //аутентификация ключа для определенного дзеролокатора(vendor code)
            HaspStatus status = hp.Login(VendorCode.Code);
            if (status != HaspStatus.StatusOk)
            {
                // FeatureNotFound gets its own message. Every other failed status is reported as a
                // missing key, with the status name appended on a new line.
                if (status == HaspStatus.FeatureNotFound)
                    throw new Exception("Не найдена опция"+"\r\n"+status.ToString());
               
                throw new Exception("Не найден ключ" + "\r\n" + status.ToString());
            }
        }

        protected string SessionInfo(string nodename)
        {
            string info = null;

            // Fills info with the key-info XML; nodename is an XPath evaluated from the document
            // root.
            hp.GetSessionInfo(Hasp.KeyInfo, ref info);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(info);

            return xmlDoc.SelectSingleNode(nodename).InnerText;
        }

        /// <summary>
        /// метод для получения массива данных из key
        /// </summary>
        /// <returns></returns>
        public byte[] GetMain()
        {
            if (null == hp || !hp.IsLoggedIn())
                return null;

            // получаем файл
            HaspFile file = hp.GetFile(HaspFiles.Main); //main file
            if (!file.IsLoggedIn())
                return null;

            int size = 0;

            // The size is read first so the buffer matches the file length; a zero size gives an
            // empty array.
            file.FileSize(ref size);

            byte[] data = new byte[size];
            file.Read(data, 0, data.Length);
            
            return data;
        }
    }
}
