/*
 * Carries one connection-state notification: a boolean state, a text message and the affected
 * connection, filled in before the state event is raised.
 */
namespace RALRIRO.Sockets.Connection
{
    public class ConnectedStateEvArg
    {
        private string message = null;
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
        private bool b_state;
        public bool B_State
        {
            get { return b_state; }
            set { b_state = value; }
        }

        public ConnectionInfo conn;
    }
}
