namespace GalviTia.Data {
    public delegate void MessageEvent(int msgId, object args);

    /// <summary>
    /// 程序内消息，由 Diplomat.SendMessage 引发
    /// </summary>
    public class AppMessage {
        private static AppMessage current = new AppMessage();

        public static AppMessage Current {
            get { return current; }
        }

        public event MessageEvent Messaging;

        public void OnMessaging(int msgId, object args) {
            if(Messaging != null) {
                Messaging(msgId, args);
            }
        }
    }
}
