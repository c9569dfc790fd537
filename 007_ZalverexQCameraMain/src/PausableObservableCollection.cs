/*
 * An ObservableCollection whose change events can be suppressed during bulk edits.
 * ResumeObservation raises a single Reset so bound views reload the whole list, even if nothing
 * changed while paused.
 */
using System.Collections.Specialized;
using System.Collections.ObjectModel;

namespace Zalverex.QCamera.Main
{
    public class PausableObservableCollection<T> : ObservableCollection<T>
    {
        private bool isObserving;
        public PausableObservableCollection()
        {
            isObserving = true;
        }
        public void PauseObservation()
        {
            isObserving = false;
        }
        public void ResumeObservation()
        {
            isObserving = true;
            base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (isObserving)
                base.OnCollectionChanged(e);
        }
    }
}
