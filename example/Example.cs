using System;
using System.Linq;
using System.Runtime.InteropServices;
using KNmPadefBD;

namespace Example
{
    /// <summary>
    /// Does the COM host's part: Example.exe HOST PORT USER PASSWORD.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // There is no COM here, so the class is found by its ProgId and created as COM would.
            Type type = typeof(IKNmPadef).Assembly.GetTypes().First(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false)
                .Cast<ProgIdAttribute>().Any(p => p.Value == "KNmPadefBD.KNmPadef"));
            object instance = Activator.CreateInstance(type);
            IKNmPadef padef = (IKNmPadef)instance;
            Midas.IAppServer appServer = (Midas.IAppServer)instance;

            padef.Set_Appserver(args[0], args[1]);
            try
            {
                object dataOut;
                string txtError;
                int code = padef.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out txtError);
                Console.WriteLine("ProgramLogin: {0} {1}", code, txtError);
                if (code != 0)
                    return 1;

                Console.WriteLine("BuscarFechaServidor: {0}", padef.BuscarFechaServidor());
                Console.WriteLine("AS_GetProviderNames: {0}", appServer.AS_GetProviderNames());
                return 0;
            }
            finally
            {
                ((IDisposable)instance).Dispose();
            }
        }
    }
}
