/*
 * Chooses a DataTemplate by using the item itself as a resource key, looked up from the container,
 * which must be a ContentPresenter.
 */
using System.Windows;
using System.Windows.Controls;

namespace FourteenOneEngine.ScoreBoards
{
    public class StatTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var dt = (DataTemplate)((ContentPresenter)container).FindResource(item);
            return dt;
        }
    }
}
