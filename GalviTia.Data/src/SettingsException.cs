/*
 * Exception that carries a category from ExceptionTypes, whose only value is DUPLICATE_ENTRY. The
 * constructor sets the category, and it can be changed afterwards.
 */
using System;

namespace GalviTia.Data {
    public class SettingsException : Exception {
        public enum ExceptionTypes {
            DUPLICATE_ENTRY
        };

        public SettingsException(ExceptionTypes exception_type) {
            _exTypes = exception_type;
        }

        public ExceptionTypes ExceptionType {
            get { return _exTypes; }
            set { _exTypes = value; }
        }

        private ExceptionTypes _exTypes;
    }
}
