/*
 * Entry point that registers CaoManagedProvController with ExeCOMServer and then runs the COM
 * server.
 */
using ORiN2.ManagedCaoProvBase;

namespace CaoProvLORDWirelessMSCL
{
    class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        private static void Main(string[] args)
        {
            ExeCOMServer.Initialize(typeof(CaoManagedProvController));
            ExeCOMServer.Instance.Run();
        }
    }
}
