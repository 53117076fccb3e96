using System;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Конфигурационные данные SMS адресов.
    /// Подробное описание можно найти в документе RS_SP41.doc.
    /// </summary>
    /// <since>07.09.2011</since>    
    public class SmsAddrConfig: CommonDescription
    {
        /// <summary>
        /// Email адрес диспетчера Email-GPRS (30).
        /// </summary>
        private String dsptEmailGprs;

        /// <summary>
        /// Email адрес диспетчера Email-SMS (14).
        /// </summary>
        private String dsptEmailSMS;

        /// <summary>
        /// Адрес SMS центра оператора (11).
        /// </summary>
        private String smsCentre;

        /// <summary>
        /// Номер телефона диспетчера (11).
        /// </summary>
        private String smsDspt;

        /// <summary>
        /// Номер шлюза оператора (11).
        /// </summary>
        private String smsEmailGate;

        /// <summary>
        /// Получить или задать Email адрес диспетчера Email-GPRS (30).
        /// </summary>
        public String DsptEmailGprs
        {
            get
            {
                return this.dsptEmailGprs;
            }
            set
            {
                this.dsptEmailGprs = value;
            }
        }

        /// <summary>
        /// Получить или задать Email адрес диспетчера Email-SMS (14).
        /// </summary>
        public String DsptEmailSMS
        {
            get
            {
                return this.dsptEmailSMS;
            }
            set
            {
                this.dsptEmailSMS = value;
            }
        }

        /// <summary>
        /// Получить или задать Адрес SMS центра оператора (11).
        /// </summary>
        public String SmsCentre
        {
            get
            {
                return this.smsCentre;
            }
            set
            {
                this.smsCentre = value;
            }
        }

        /// <summary>
        /// Получить или задать Номер телефона диспетчера (11).
        /// </summary>
        public String SmsDspt
        {
            get
            {
                return this.smsDspt;
            }
            set
            {
                this.smsDspt = value;
            }
        }

        /// <summary>
        /// Получить или задать Номер шлюза оператора (11).
        /// </summary>
        public String SmsEmailGate
        {
            get
            {
                return this.smsEmailGate;
            }
            set
            {
                this.smsEmailGate = value;
            }
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса SmsAddrConfig.
        /// </summary>
        public SmsAddrConfig()
        {
            // Empty strings rather than null let Validate read Length without a null check; a null
            // assigned through a setter would throw there instead.
            this.dsptEmailGprs = String.Empty;
            this.dsptEmailSMS = String.Empty;
            this.smsCentre = String.Empty;
            this.smsDspt = String.Empty;
            this.smsEmailGate = String.Empty;
        }

        /// <summary>
        /// Проверяет корректность заполнения полей.
        /// </summary>
        /// <param name="errorMessage">Сообщение об ошибке.</param>
        /// <returns>True - если проверка прошла успешно, иначе false.</returns>
        public override bool Validate(out String errorMessage)
        {
            errorMessage = String.Empty;

            // Limits match the field widths the decoder reads: 30 and 14 bytes for the two email
            // addresses, 11 for each phone number.
            if (this.DsptEmailGprs.Length > 30)
            {
                errorMessage = String.Format("A1_9. Длина значения атрибута {0} сущности {1} не может быть больше {2}.", "DsptEmailGprs(Email адрес диспетчера Email-GPRS)", "SmsAddrConfig(Конфигурация SMS адресов)", 30);
                return false;
            }

            if (this.DsptEmailSMS.Length > 14)
            {
                errorMessage = String.Format("A1_9. Длина значения атрибута {0} сущности {1} не может быть больше {2}.", "DsptEmailSMS(Email адрес диспетчера Email-SMS)", "SmsAddrConfig(Конфигурация SMS адресов)", 14);
                return false;
            }

            // Length counts characters of the stored string, so the check concerns the string as
            // decoded, not the byte count on the wire.
            if (this.SmsCentre.Length > 11)
            {
                errorMessage = String.Format("A1_9. Длина значения атрибута {0} сущности {1} не может быть больше {2}.", "SmsCentre(Адрес SMS центра оператора)", "SmsAddrConfig(Конфигурация SMS адресов)", 11);
                return false;
            }

            if (this.SmsDspt.Length > 11)
            {
                errorMessage = String.Format("A1_9. Длина значения атрибута {0} сущности {1} не может быть больше {2}.", "SmsDspt(Номер телефона диспетчера)", "SmsAddrConfig(Конфигурация SMS адресов)", 11);
                return false;
            }

            if (this.SmsEmailGate.Length > 11)
            {
                errorMessage = String.Format("A1_9. Длина значения атрибута {0} сущности {1} не может быть больше {2}.", "SmsEmailGate(Номер шлюза оператора)", "SmsAddrConfig(Конфигурация SMS адресов)", 11);
                return false;
            }

            return true;
        }
    }
}
