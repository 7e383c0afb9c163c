using System.Windows.Controls;

namespace InstantTextFinder
{
    /// <summary>
    /// busy indicator of the start-up window
    /// </summary>
    public class CircularProgressBar : ProgressBar
    {
        public CircularProgressBar()
        {
            IsIndeterminate = true;
        }
    }
}
