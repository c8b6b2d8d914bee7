/*
 * Holds per-request state for a partial class: the DM supplied at construction, a transaction id
 * that starts empty, and a system id that is read lazily.
 */
using System;
using System.Threading.Tasks;
using ARM.Commands;

namespace ARM.RestHandlers
{
    internal partial class SAPRequest
    {
        public bool useVeldavoParam;
        private const string cDTime = "yyyyMMdd HH:mm:ss";
        private readonly DM _dm;
        private Task dataTask;
        private string _systemId;

        private string transactionId => _transactionId;
        private string systemId
        {
            get
            {
                if (!String.IsNullOrEmpty(_systemId))
                {
                    return _systemId;
                }
                // A non-empty parameter value is cached, but "TEST_ID" is not, so an empty
                // parameter is looked up again on every access.
                _systemId = _dm.GetParamStr("SYSTEM_ID");
                if (!String.IsNullOrEmpty(_systemId))
                {
                    return _systemId;
                }
                return "TEST_ID";
            }
        }
        private readonly DateTime minDate = new DateTime(1753, 1, 1);
        private string _transactionId = "";
        public SAPRequest(DM dm)
        {
            _dm = dm;
        }
    }
}
