/*
 * Wraps a log annotation for binding. It exposes the annotation's entry time and an editable text,
 * and re-raises each PropertyChanged event of the annotation under the same property name, so
 * bindings to the wrapper refresh when the annotation changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WPF.PL.WPFMain.Windows.Main.DataLogging;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public class DataVisLogAnnotationView : INotifyPropertyChanged
    {
        private LogAnnotation _annotation;

        public DataVisLogAnnotationView(LogAnnotation anno)
        {
            Annotation = anno;
            // The lambda is subscribed to the annotation passed to the constructor, so that
            // annotation holds a reference to this wrapper for as long as it lives.
            anno.PropertyChanged += (sender, e) => RaisePropertyChanged(e.PropertyName);
        }


        public event PropertyChangedEventHandler PropertyChanged;

        public LogAnnotation Annotation
        {
            get { return _annotation; }
            set
            {
                _annotation = value;
                RaisePropertyChanged("Annotation");
            }
        }

        public DateTime EntryTime 
        {
            get { return _annotation.EntryTime; }
        }

        public String Text
        {
            get { return _annotation.Text; }
            // Writes straight through to the wrapped annotation; the wrapper keeps no copy of the
            // text.
            set { _annotation.Text = value; }
        }

        private void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
