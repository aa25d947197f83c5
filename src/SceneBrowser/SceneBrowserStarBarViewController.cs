/*
 * Fills each star from its fraction, using the same index into the view's StarViews array.
 */
namespace Alsanor.Adv5.SceneBrowser
{
    public class SceneBrowserStarBarViewController
    {
        private readonly SceneBrowserStarBarView view;

        public SceneBrowserStarBarViewController(SceneBrowserStarBarView view)
        {
            this.view = view;
        }

        public void SetStarsAmount(float[] starsAmount)
        {
            for (int i = 0; i < starsAmount.Length; i++)
            {
                var star = starsAmount[i];
                // Values from 0.85 up to, but not including, 1 are held at 0.85. For example, 0.97
                // shows as 0.85, while 1 stays full.
                if (star >= 0.85f && star < 1f)
                {
                    star = 0.85f;
                }
                view.StarViews[i].StarImage.fillAmount = star;
            }
        }
    }
}
