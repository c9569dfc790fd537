/*
 * Keeps a TemplatedAdorner reference on a UI element through an attached property, and strips
 * adorners from an element's adorner layer, either all of them or those of one exact type.
 * TemplatedAdorner.Attach and Detach write this property, so it follows the adorner attached by
 * that route.
 */
using System;
using System.Windows;
using System.Windows.Documents;

namespace Zalverex.JalteVio.Common
{
    public class AdornerUtility
    {
        /// <summary>
        /// Registered with no default value, so an element that has never had one set reads null.
        /// </summary>
        public static readonly DependencyProperty AdornerProperty =
            DependencyProperty.RegisterAttached(
                "Adorner",
                typeof(TemplatedAdorner),
                typeof(AdornerUtility),
                new FrameworkPropertyMetadata
                {
                    PropertyChangedCallback = OnAdornerChanged
                });

        private static void OnAdornerChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {

        }

        public static void SetAdorner(UIElement element, TemplatedAdorner value)
        {
            element.SetValue(AdornerProperty, value);
        }

        public static TemplatedAdorner GetAdorner(UIElement element, TemplatedAdorner value)
        {
            return (TemplatedAdorner)element.GetValue(AdornerProperty);
        }

        /// <summary>
        /// Returns false only for a null target; a target with no adorner layer or no adorners
        /// still counts as success. With a type given, an adorner is removed only if its run-time
        /// type equals that type exactly, so subclasses stay in place.
        /// </summary>
        public static bool RemoveAdorners(System.Windows.Media.Visual targetElement, Type adType)
        {
            if (targetElement == null)
                return false;
            var ada = AdornerLayer.GetAdornerLayer(targetElement);
            if (ada == null)
            {
                return true;
            }
            Adorner[] ads = ada.GetAdorners(targetElement as UIElement);
            if (ads == null || ads.Length == 0)
                return true;
            if (adType == null)
            {
                foreach (Adorner ad in ads)
                {
                    ada.Remove(ad);
                }
            }
            else
            {
                foreach (var ad in ads)
                {
                    if (ad.GetType() == adType)
                    {
                        ada.Remove(ad);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Removes every adorner on the target, whatever its type.
        /// </summary>
        public static bool RemoveAdorners(System.Windows.Media.Visual targetElement)
        {
            return RemoveAdorners(targetElement, null);
        }
    }
}
