/*
 * Declares a message-kind enum and, in a nested GUI namespace, three delegate types.
 */
using ZALDANO;
using System;
using System.Windows.Forms;
using ZALDANO.Data;
using ZALDANO.Common;
using ZALDANO.Data.CurrentApp;

namespace ZALDANO.Utility {
    /// <summary>
    /// Numbering starts at 1, so a default MessageType holds 0, matching no named value.
    /// </summary>
    public enum MessageType{ERROR = 1, INFORMATION = 2, ALERT = 3};
    #region shenanigans
    namespace GUI {
        public delegate void ServerReceivedEvent(String[] SqlInstance);
        public delegate void WorkPerformed(String[] SqlInstance);
        public delegate void WorkerProgressEvent();
    }
    #endregion
}
