using DccComms;

namespace HomeTable
{
    // This class holds an IPC call that is to be made later.
    public class DccCommsCall
    {
        private string m_function;
        private object[] m_args;

        // interface
        public string Function { get { return m_function; } set { m_function = value; } }
        public object[] Args { get { return m_args; } set { m_args = value; } }

        // constructor
        public DccCommsCall(string function, object[] args)
        {
            m_function = function;
            m_args = args;
        }

        // asynchronous call
        public void CallAsync(DccComms.DccComms dccComms)
        {
            // The array is stored by reference, so changes made to it after construction are also
            // sent.
            dccComms.CallAsync(m_function, m_args);
        }
    }
}
