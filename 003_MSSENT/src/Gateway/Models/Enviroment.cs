/*
 * Holds the current Format in one lazily created shared instance. Changing it raises the base
 * class's property notification and then `FormatChanged`, which passes the new format.
 */
using System;
using SentApi;

namespace MS.SENT.Gateway.Models
{
    public class Enviroment : MVVM.ModelBase
    {
        static Enviroment instance;
        public static Enviroment Current
        {
            get
            {
                // The instance is created on first access and is reused afterwards.
                if (instance == null)
                {
                    instance = new Enviroment();
                }
                return instance;
            }
        }

        public event EventHandler<Format> FormatChanged;

        private Format format;

        private Enviroment()
        {

        }

        public Format Format
        {
            get { return format; }

            set { this.SetFormat(value); }
        }

        void SetFormat(Format format)
        {
            // Assigning the same format raises neither notification.
            if (format != this.format)
            {
                base.OnPropertyChanged<Format>(ref this.format, format);
                // Listeners get `FormatChanged` only after the property-change call returns.
                if (this.FormatChanged != null)
                {
                    this.FormatChanged(this, format);
                }
            }
        }
    }
}
