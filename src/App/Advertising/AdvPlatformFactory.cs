/*
 * Builds the advertising platform, a new TapDaq instance on each call.
 */
using Welvalin.App.Advertising.TapDaq;

namespace Welvalin.App.Advertising {
    public static class AdvPlatformFactory {
        public static Interfaces.IAdvertisingPlatform Create() {
            return new TapDaq.TapDaq();
        }
    }
}
