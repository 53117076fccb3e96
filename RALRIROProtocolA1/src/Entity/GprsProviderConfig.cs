using System;

namespace RALRIRO.Protocol.A1.Entity
{
    /// <summary>
    /// Конфигурационные данные провайдера GPRS.
    /// Подробное описание можно найти в документе RS_SP41.doc.
    /// </summary>
    /// <since>07.09.2011</since>    
    public class GprsProviderConfig: CommonDescription
    {
        /// <summary>
        /// Строка инициализации GPRS подключения (50).
        /// </summary>
        private String initString;

        /// <summary>
        /// Домен GPRS подключения (25).
        /// </summary>
        private String domain;

        /// <summary>
        /// Получить или задать Строка инициализации GPRS подключения (50).
        /// </summary>
        public String InitString
        {
            get
            {
                return this.initString;
            }
            set
            {
                this.initString = value;
            }
        }

        /// <summary>
        /// Получить или задать Домен GPRS подключения (25).
        /// </summary>
        public String Domain
        {
            get
            {
                return this.domain;
            }
            set
            {
                this.domain = value;
            }
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса GprsProviderConfig.
        /// </summary>
        public GprsProviderConfig()
        {
            // Empty strings keep Validate from throwing on Length for a newly created object.
            this.initString = String.Empty;
            this.domain = String.Empty;
        }

        /// <summary>
        /// Проверяет корректность заполнения полей.
        /// </summary>
        /// <param name="errorMessage">Сообщение об ошибке.</param>
        /// <returns>True - если проверка прошла успешно, иначе false.</returns>
        public override bool Validate(out String errorMessage)
        {
            errorMessage = String.Empty;

            // Limits of 50 and 25 match the byte widths GetGprsProviderConfig reads at offsets 0
            // and 50.
            if (this.InitString.Length > 50)
            {
                errorMessage = String.Format("A1_9. Длина значения атрибута {0} сущности {1} не может быть больше {2}.", "InitString(Строка инициализации GPRS подключения)", "GprsProviderConfig(Настройки подключения к провайдеру GPRS)", 50);
                return false;
            }

            if (this.Domain.Length > 25)
            {
                errorMessage = String.Format("A1_9. Длина значения атрибута {0} сущности {1} не может быть больше {2}.", "Domain(Домен GPRS подключения)", "GprsProviderConfig(Настройки подключения к провайдеру GPRS)", 25);
                return false;
            }

            return true;
        }
    }
}
