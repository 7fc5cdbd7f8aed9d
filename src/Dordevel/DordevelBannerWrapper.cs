/*
 * Banner wrapper whose load, show and hide methods have empty bodies, so IsEnabled always reports
 * false.
 */
namespace Dordevel
{
    public class DordevelBannerWrapper 
    {

        private bool isEnabled = false;

        public bool IsEnabled
        {
            get { return isEnabled; }
        }

        public void Load(bool ShowBannerAtLoad)
        {
        }

        public void Show()
        {
        }
        
        public void Hide(bool disable = true)
        {
        }

    }
}
