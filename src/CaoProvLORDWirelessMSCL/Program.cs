using System;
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
            Type compType = typeof(CaoManagedProvController);
            ORiN2.ManagedCaoProvBase.ExeCOMServer.Initialize(compType);
            ORiN2.ManagedCaoProvBase.ExeCOMServer.Instance.Run();
        }
    }
}
