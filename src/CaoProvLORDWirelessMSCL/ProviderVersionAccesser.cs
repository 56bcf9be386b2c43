/*
 * These are two read-only accessors that need no device. One returns a fixed maker-name string,
 * and the other returns the executing assembly's version as major.minor.build. Both ignore
 * options, and PutValue throws in both.
 */
using System;
using System.Reflection;

namespace CaoProvLORDWirelessMSCL
{
    public class MakerNameAccesser : AbstractAccesser
    {
        public MakerNameAccesser()
        { }

        public override void SetOptionString(string optionString)
        { }

        public override object GetValue()
        {
            return "Parker";
        }

        public override void PutValue(object data)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// プロバイダのバージョン情報を取得するAccesserの実装
    /// </summary>
    public class ProviderVersionAccesser : AbstractAccesser
    {
        public ProviderVersionAccesser()
        { }

        public override void SetOptionString(string optionString)
        { }

        public override object GetValue()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            return String.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
        }

        public override void PutValue(object data)
        {
            throw new NotImplementedException();
        }
    }
}
