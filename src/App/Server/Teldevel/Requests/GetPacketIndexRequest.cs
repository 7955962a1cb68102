using Welvalin.App.Server.Teldevel.Abstracts;
using System.Collections;
using Welvalin.App.Server.Teldevel.Packages;

namespace Welvalin.App.Server.Teldevel.Requests
{
    public class GetPacketIndexRequest : RequestWithIterator
    {
        private const string IndexDataFieldName = "data";

        protected override string Action => "index";

        protected override IEnumerator Run()
        {
            yield return ProcessRequest();

            if (ResponsePacketStatusCode != ResponseHttpCodeOk || Result != Enums.AppReponseStatus.StatusOk)
            {
                yield break;
            }

            var json = new JSONObject(Request.Response.DataAsText);

            if (!json.HasField(IndexDataFieldName) || json[IndexDataFieldName] == null)
            {
                yield break;
            }
            
            var listOfPackages = json[IndexDataFieldName].list;
            var requiredFields = new[]
            {
                "name_admin",
                "drev",
                "t_upd"
            }; 
            
            foreach (var row in listOfPackages)
            {
                if (!row.HasFields(requiredFields))
                {
                    continue;
                }

                var updateTime = (int) row["t_upd"].i;
                
                if (updateTime <= 0)
                {
                    continue;
                }
                
                var packageName = row["name_admin"].str;
                var revision = row["drev"].str;
                
                if (!PacketRevisionManager.IsValidPackageName(packageName) || 
                    !PacketRevisionManager.IsPackageOutOfDate(packageName, revision))
                {
                    continue;
                }

                var downloadPackageRequest = RequestManager.GetRequest<DownloadPackageRequest>();
                
                downloadPackageRequest.Init(packageName);

                yield return downloadPackageRequest.Send();

                if (downloadPackageRequest.ResponsePacketStatusCode != ResponseHttpCodeOk || downloadPackageRequest.Result != Enums.AppReponseStatus.StatusOk)
                {
                    continue;
                }
                
                var packageJson = new JSONObject(downloadPackageRequest.Request.Response.DataAsText);

                if (!IsValidPackageJsonStruct(packageJson, packageName))
                {
                    continue;
                }

                var package = PacketRevisionManager.PackageFactory.CreatePackage(packageName, revision);

                if (package.Save(packageJson[IndexDataFieldName]))
                {
                    PacketRevisionManager.UpdatePackageLocalRevision(packageName, revision);
                }
            }

            yield return Result;
        }

        private static bool IsValidPackageJsonStruct(JSONObject packageJson, string packageName)
        {
            string[] requiredFields = {"pack", IndexDataFieldName};

            return packageJson.HasFields(requiredFields) &&
                packageJson["pack"].HasField("drev") &&
                packageJson["pack"].HasField("name_admin") &&
                packageJson["pack"]["name_admin"].str ==
                packageName && packageJson[IndexDataFieldName] != null;
        }
    }
}
