using System.Collections.Generic;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Achievments {
    public class AchievmentId {

        private readonly string _key;
        private readonly Dictionary<PublisherType, string> _publisherIds;

        public AchievmentId(string key, Dictionary<PublisherType, string> publisherIds) {
            _key = key;
            _publisherIds = publisherIds;
        }

        public string GetId() {
            string id;
            return _publisherIds.TryGetValue(Config.PublisherType, out id) ? id : _key;
        }
    }
}
