/*
 * Exposes a node's cloud name as a read-only value: GetValue returns WirelessNode.GetCloudName(),
 * PutValue throws NotImplementedException, and the option string is ignored.
 */
using System;

using ORiN2.ManagedCaoProvBase;

namespace CaoProvLORDWirelessMSCL
{
    public class WirelessNodeCloudNameAccesser:AbstractAccesser
    {
        #region コンストラクタ/デストラクタ
        public WirelessNodeCloudNameAccesser() : base()
        {
        }
        #endregion

        #region インタフェース
        public override void SetOptionString(string optionString)
        {
        }

        public override object GetValue()
        {
            return WirelessNode.GetCloudName();
        }

        public override void PutValue(object data)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
