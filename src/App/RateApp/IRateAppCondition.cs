using System;

namespace Welvalin.App.RateApp
{
    public interface IRateAppCondition
    {
        bool IsRegistered { get; }

        bool ShowRejectRateButton { get; }

        bool IsDone();

        void Register(Action<IRateAppCondition> onConditionHappened);

        void Unregister();
    }
}
