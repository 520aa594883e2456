/*
 * Empty class whose constructor does nothing and holds no state.
 */
using System.ServiceProcess;

namespace CardLogonCommercial
{
    class ConnectServer
    {
        public ConnectServer()
        {
        }
    }
}
