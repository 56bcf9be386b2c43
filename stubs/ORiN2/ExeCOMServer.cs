// Stand-in for the ORiN2 SDK (DENSO), which no registry serves: the local COM server of a provider's executable.
// There is no COM here to serve the class, so Run names what it would serve and returns.
using System;
using System.Runtime.InteropServices;

namespace ORiN2.ManagedCaoProvBase
{
    /// <summary>
    /// The COM local server that serves the provider's controller class.
    /// </summary>
    public class ExeCOMServer
    {
        private readonly Type type;

        private ExeCOMServer(Type type)
        {
            this.type = type;
        }

        public static ExeCOMServer Instance { get; private set; }

        /// <summary>
        /// Keeps the class that the server is to serve.
        /// </summary>
        public static void Initialize(Type type)
        {
            Instance = new ExeCOMServer(type);
        }

        /// <summary>
        /// Would serve the class until its last client leaves; here it prints what it would serve and returns.
        /// </summary>
        public void Run()
        {
            ProgIdAttribute progId = (ProgIdAttribute)Attribute.GetCustomAttribute(this.type, typeof(ProgIdAttribute));
            Console.WriteLine("{0} ({1}): no COM to serve it here, exiting.", progId.Value, this.type.FullName);
        }
    }
}
