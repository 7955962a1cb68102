using System;
using BestHTTP;
using Welvalin.App.Server.Managers;
using Welvalin.App.Server.Teldevel.Abstracts;
using Welvalin.App.Server.Packages;
using UnityEngine;

namespace Welvalin.App.Server.Teldevel.Requests
{
    public class UploadSaveRequest : RequestWithoutIterator
    {
        protected override string Action => "upload";

        protected override void Init()
        {
            JSONObject data = Shared.Scripts.Game.SaveManager.PrepareDataForUpload();

            ActionValues.Clear();
            ActionValues.Add("u_save");

            Method = HTTPMethods.Post;
            RawBodyData = data.ToString();

            OnAfterRequestCallback = (request, response) =>
            {
                if (response == null)
                {
                    return;
                }

                JSONObject json = new JSONObject(response.DataAsText);
                if (json.HasField("pack") && json["pack"].HasField("drev"))
                {
                    PacketRevisionManager.UpdatePackageLocalRevision("u_save", json["pack"]["drev"].str);
                    MonoBehaviour.print("New revision in user save: " + json["pack"]["drev"]);
                }
                else
                {
                    MonoBehaviour.print("UploadSaveRequest Request Failed with response: " + json);
                }
            };
        }
    }
}
