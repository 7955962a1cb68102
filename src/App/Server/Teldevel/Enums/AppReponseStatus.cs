namespace Welvalin.App.Server.Teldevel.Enums
{
    public enum AppReponseStatus
    {
        StatusOk = 0,
        StatusError,
        StatusEmptyToken,
        StatusWaitForInteraction,
        StatusOnWithoutSave,
        StatusOfflineWithSave,
        StatusReset,
        StatusLiveTimeOver,
        StatusWrongCookie,
        StatusMaintenanceMode,
        StatusSaveDataError
    }
}
