using System.Collections.Generic;
using Welvalin.App.Server.Teldevel.Abstracts;
using BestHTTP;
using UnityEngine;

namespace Welvalin.App.Server.Teldevel.Responses
{
    public static class ResponseActionsManager
    {
        private const string ActionsListKey = "actions";

        public static bool RunActions(AbstractRequest request)
        {
            if (!request.HandleResponseActions)
            {
                return true;
            }

            var json = new JSONObject(request.Request.Response.DataAsText);

            if (!json.HasField(ActionsListKey))
            {
                return true;
            }

            List<JSONObject> actionsList = json[ActionsListKey].list;

            foreach (var actionName in actionsList)
            {
                AbstractResponseAction action = GetActionByName(actionName.str, request.Request);

                if (action == null)
                {
                    continue;
                }

                if (!action.Run(request))
                {
                    return false;
                }
            }

            return true;
        }

        private static AbstractResponseAction GetActionByName(string actionName, HTTPRequest request)
        {
            switch (actionName)
            {
                case RunResponseAction.ActionName:
                    return new RunResponseAction(request);
                case SaveTokenResponseAction.ActionName:
                    return new SaveTokenResponseAction(request);
                case SaveAuthIdResponseAction.ActionName:
                    return new SaveAuthIdResponseAction(request);
                case SelectUserAction.ActionName:
                    return new SelectUserAction(request);
                case AuthAction.ActionName:
                    return new AuthAction(request);
                default:
                    Debug.LogError("No such response action = " + actionName);
                    return null;
            }
        }
    }
}
