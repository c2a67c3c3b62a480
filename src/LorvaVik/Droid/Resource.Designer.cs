namespace LorvaVik.Droid {
    
    
    /// <summary>
    ///  Класс ресурсов, в котором содержатся ссылки на все внедренные ресурсы.
    ///</summary>
    public partial class Resource {

        /// <summary>
        ///  Определения стилей
        ///</summary>
        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
        
        /// <summary>
        ///  Ресурсы Xml
        ///</summary>
        public class Xml {
            
            // aapt resource value: 0x7f080000
            public const int xamarin_essentials_fileprovider_file_paths = 2131230720;
            
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
