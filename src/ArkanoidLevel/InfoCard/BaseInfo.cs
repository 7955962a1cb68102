/*
 * Serializable card data: an image plus name and description localization keys set in the
 * inspector and exposed read-only, with each subclass supplying its own GetName.
 */
using UnityEngine;

namespace Welvalin.ArkanoidLevel.InfoCard
{
    [System.Serializable]
    public abstract class BaseInfo
    {
        [SerializeField]
        protected Sprite _image;
        [SerializeField]
        protected string _nameLocalizationKey;
        [SerializeField]
        protected string _descriptionLocalizationKey;
        
        public Sprite Image => _image;
        public string NameLocalizationKey => _nameLocalizationKey;
        public string DescriptionLocalizationKey => _descriptionLocalizationKey;

        public abstract string GetName();
    }
}
