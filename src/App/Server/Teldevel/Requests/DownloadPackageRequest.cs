using Welvalin.App.Server.Teldevel.Abstracts;
using System.Collections;
using UnityEngine;
using Welvalin.App.Server.Packages;

namespace Welvalin.App.Server.Teldevel.Requests
{
    public class DownloadPackageRequest : RequestWithIterator
    {
        private string _packageName;
        private bool _initialized;

        public void Init(string packageName)
        {
            _packageName = packageName;
            _initialized = true;
        }

        protected override string Action => "download";
        
        protected override IEnumerator Run()
        {
            if (!_initialized)
            {
                Result = Enums.AppReponseStatus.StatusError;
                yield break;
            }

            Debug.Log("=== Download packet request: " + _packageName);

            ActionValues.Clear();
            ActionValues.Add(_packageName);
            
            IsKeepAlive = true;
            
            yield return ProcessRequest();
        }
    }
}
