using System.Collections.Generic;
using System.Linq;
using Welvalin.Arkanoid;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Services.DevToDevStatistic.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Services.DevToDevStatistic
{
    public class DevToDevController : MonoSingleton<DevToDevController>
    {
        private const string LogPrefix = "[DevToDev]: ";

        public void SendNpe_FirstStart() => Send("npe_first_start");

        public void SendNpe_SecondStart() => Send("npe_second_start");

        public void SendNpe_LoadingStart() => Send("npe_loading_start");

        public void SendNpe_LoadingFinish() => Send("npe_loading_finish");

        public void SendNpe_LevelUiOpened(int levelId) => Send("npe_level_ui_opened", levelId);

        public void SendNpe_LevelOpened(int levelId) => Send("npe_level_opened", levelId);

        public void SendNpe_FirstLoose() => Send("npe_first_loose");

        public void SendNpe_CloseLooseLevel() => Send("npe_close_loose_level");

        public void SendNpe_MagicUse() => Send("npe_magic_use");

        public void SendLevelUp(int level) => Send("level_up", level);

        public void SendQuantumEndEvent(HouseModel house, FinishLevelStatus status) =>
            Send("quantum_end", house.Settings.Id, house.Level, status);

        public void SendItemReceivedEvent(HouseModel house, FinishLevelStatus status, Dictionary<ResourceType, int> resources) =>
            Send("item_received", house.Settings.Id, status, string.Join(", ", resources.Select(x => x.Key + "=" + x.Value)));

        public void SendLevelStatsEvent(LevelStatistic levelStatistic) => Send("level_stats", levelStatistic);

        public void SendInAppPurchaseBuyAddStep(int price, string currency) => Send("in_app_purchase", "add_step", price, currency);

        public void SendInAppPurchaseSpell(GlobalBalance.SpellPack spellPack, string currency) =>
            Send("in_app_purchase", "spell", spellPack.Count, spellPack.Price, currency);

        public void SendInAppPurchaseSimpleBallSpeedUp(int count, int price, string currency) =>
            Send("in_app_purchase", "simple_ball_speed_up", count, price, currency);

        public void SendRealPayment(string transactionId, float price, string productId, string currencyIsoCode) =>
            Send("real_payment", transactionId, price, productId, currencyIsoCode);

        public void SendConnectedToFacebook() => Send("social_connect", "facebook");

        public void SendGender(string gender) => Send("gender", gender);

        public void SendAge(int age) => Send("age", age);

        public void SendTutorialCompleteCustomEvent(int tutorialId) => Send("tutorial_complete", tutorialId);

        public void SendMge_ObjectRepaired(InteractionObjectAlias alias) => Send("mge_object_repaired", alias);

        public void SendMge_OpenMarketplaceUi() => Send("mge_open_marketplace_ui");

        public void SendMge_MarketplaceExchange() => Send("mge_marketplace_exchange");

        private static void Send(string eventName, params object[] parameters)
        {
            Debug.Log(LogPrefix + eventName + (parameters.Length > 0 ? " " + string.Join("; ", parameters) : string.Empty));
        }
    }
}
