/*
 * Inspector-facing asset that exposes the storage provider singleton's game progress and game
 * number as editable properties. Each get and set passes straight through to
 * LocalStorageProvider.Instance. While enabled, it listens to the provider's Changed event.
 */
using Fentalia;
using UnityEngine;

namespace Fentalia
{
    public class LocalStorageProviderSettings : InspectorPropertiesScriptable
    {
        [InspectorProperty]
        public int GameProgress
        {
            get { return LocalStorageProvider.Instance.GameProgress; }
            set { LocalStorageProvider.Instance.GameProgress = value;}
        }

        [InspectorProperty]
        public int GameNumber
        {
            get { return LocalStorageProvider.Instance.GameNumber; }
            set { LocalStorageProvider.Instance.GameNumber = value; }
        }
    
        protected override void OnEnable()
        {
            base.OnEnable();
            // Paired with the removal in OnDisable, so the subscription lasts only while the asset
            // is enabled.
            LocalStorageProvider.Instance.Changed += LocalStorageProviderOnChanged;
        }

        protected override void OnDisable()
        {
            LocalStorageProvider.Instance.Changed -= LocalStorageProviderOnChanged;
            base.OnDisable();
        }

        private void LocalStorageProviderOnChanged()
        {
        }
    }
}
