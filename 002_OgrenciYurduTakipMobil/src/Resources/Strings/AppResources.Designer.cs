using System;
using System.Resources;

namespace OgrenciYurduTakipMobil.Resources.Strings {
    
    public static class AppResources {
        
        private static readonly Lazy<ResourceManager> _resourceManager =
            new Lazy<ResourceManager>(() => new ResourceManager("OgrenciYurduTakipMobil.Resources.Strings.AppResources", typeof(AppResources).Assembly));
        
        public static ResourceManager ResourceManager => _resourceManager.Value;
    }
}
