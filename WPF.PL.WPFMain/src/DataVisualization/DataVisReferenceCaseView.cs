/*
 * Wraps one ReferenceCase entity for WPF binding. The property setters write straight through to
 * the entity and raise PropertyChanged, and an Active change reported by the entity is relayed as
 * IsActive. InitReferenceSets wraps every ReferenceSet in a DataVisReferenceSetView, orders them
 * with BubbleSort and subscribes to each one, so a later VOG change re-sorts the whole collection.
 * The remaining public methods walk every test view of every set: one pair pushes or resets the
 * per-test reference factors, and the other copies limits between stored TestLimit rows and the
 * test views matched by test name. ReferenceSets stays null until InitReferenceSets has run, so
 * those methods need it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using EvdeNia;
using HealthCareDataModel;
using System.Collections.ObjectModel;
using System.Data.Objects;
using System.Collections.Specialized;
using PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public class DataVisReferenceCaseView : INotifyPropertyChanged
    {
        

        /// <summary>
        /// Entity context handed to every DataVisReferenceSetView built in InitReferenceSets; this
        /// class only passes it on.
        /// </summary>
        private MeasConEntities2 mMce;
        

        /// <summary>
        /// True once ReferenceSets has been built: the full constructor and InitReferenceSets set
        /// it, while the shell constructor leaves it false.
        /// </summary>
        public Boolean Loaded
        { get; set; }
        public SonicMeter Meter
        { get; set; }
        /// <summary>
        /// Full constructor that builds the reference-set views at once. Removing the handler
        /// before adding it keeps this instance to a single subscription on the entity's
        /// PropertyChanged.
        /// </summary>
        public DataVisReferenceCaseView(MeasConEntities2 mce, ReferenceCase rc, SonicMeter meter)
        {
            this.mMce = mce;
            this.ReferenceCase = rc;
            this.Meter = meter;
            this.Loaded = true;
            this.InitReferenceSets();

            this.ReferenceCase.PropertyChanged -= ReferenceCasePropertyChanged;
            this.ReferenceCase.PropertyChanged += ReferenceCasePropertyChanged;
            
        }

        /// <summary>
        /// Shell constructor. The shell flag is never read and only selects this overload, which
        /// skips InitReferenceSets. ReferenceSets therefore stays null and Unit returns an empty
        /// string until InitReferenceSets is called.
        /// </summary>
        public DataVisReferenceCaseView(MeasConEntities2 mce, ReferenceCase rc, SonicMeter meter, Boolean shell)
        {
            this.mMce = mce;
            this.ReferenceCase = rc;
            this.Loaded = false;
            this.Meter = meter;

            this.ReferenceCase.PropertyChanged += ReferenceCasePropertyChanged;
        }

     

        public event PropertyChangedEventHandler PropertyChanged;

        #region UIBindings

        public Int64 SubMeterActive
        {
            get
            {
                return this.ReferenceCase.SubMeterActive;
            }
            set
            {
                this.ReferenceCase.SubMeterActive = value;
                this.RaisePropertyChanged("SubMeterActive");
            }


        }

        public String CaseType
        {
            get
            {
                return this.ReferenceCase.CaseType;
            }
            set
            {
                this.ReferenceCase.CaseType = value;
                this.RaisePropertyChanged("CaseType");
            }


        }

        /// <summary>
        /// Lets callers refresh bindings to SubMeterActive after the entity value was changed
        /// directly rather than through this property's setter.
        /// </summary>
        public void NotifyChanges()
        {
            this.RaisePropertyChanged("SubMeterActive");
        }


        /// <summary>
        /// When the entity has no date, the current time is returned, so the value changes on every
        /// read until a date is stored.
        /// </summary>
        public DateTime CreateDate
        {
            get
            {
                if (this.ReferenceCase.CreateDate != null)
                {
                    return (DateTime)this.ReferenceCase.CreateDate;
                }
                else
                {
                    return DateTime.Now;
                }
            }
        }

        /// <summary>
        /// A null Active on the entity reads as false. If the entity reports the change as Active,
        /// ReferenceCasePropertyChanged raises IsActive a second time after this setter has raised
        /// it.
        /// </summary>
        public Boolean IsActive
        {
            get
            {
                if (this.ReferenceCase.Active != null)
                {
                    return (Boolean)this.ReferenceCase.Active;
                }

                return false;

            }
            set
            {
                this.ReferenceCase.Active = value;
                this.RaisePropertyChanged("IsActive");
            }
        }

        public String Name
        {
            get
            {
                return this.ReferenceCase.Name;
            }
            set
            {
                this.ReferenceCase.Name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        public String Notes
        {
            get
            {
                return this.ReferenceCase.Notes;
            }
            set
            {
                this.ReferenceCase.Notes = value;
                this.RaisePropertyChanged("Notes");
            }
        }

        public ReferenceCase ReferenceCase
        { get; set; }

        public ObservableCollection<DataVisReferenceSetView> ReferenceSets
        { get; private set; }

        /// <summary>
        /// Taken from the first reference set after sorting, and empty when the sets are not built
        /// or there are none. The units of the other sets are never compared.
        /// </summary>
        public String Unit
        {
            get
            {
                String lUnit = String.Empty;
                if (this.ReferenceSets != null && this.ReferenceSets.Count() > 0)
                {
                    lUnit = this.ReferenceSets[0].Unit;

                }
                return lUnit;
            }
        }

        protected void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion


        #region public methodes
        /// <summary>
        /// Replaces ReferenceSets with a new collection. The handler is attached before any item is
        /// added, so each Add subscribes that set's PropertyChanged and raises ReferenceSets. The
        /// views are built into a list first and added one at a time, and sorting runs only after
        /// all of them are in.
        /// </summary>
        public void InitReferenceSets()
        {
            this.ReferenceSets = new ObservableCollection<DataVisReferenceSetView>();

            this.ReferenceSets.CollectionChanged -= ReferenceSets_CollectionChanged;
            this.ReferenceSets.CollectionChanged += ReferenceSets_CollectionChanged;
            this.Loaded = true;
            List<DataVisReferenceSetView> setViewList = new List<DataVisReferenceSetView>();
            foreach (ReferenceSet rs in this.ReferenceCase.ReferenceSets)
            {
                setViewList.Add(new DataVisReferenceSetView(this.mMce, rs));
            }
            setViewList.ForEach(dvrsv => this.ReferenceSets.Add(dvrsv));
            // BubbleSort is called without assigning a result, so it reorders this same collection
            // that the bindings already hold.
            this.ReferenceSets.BubbleSort();
            this.RaisePropertyChanged("ReferenceSets");

        }


        /// <summary>
        /// Only the entity's Active property is relayed; changes to other entity properties, such
        /// as Name, raise nothing here.
        /// </summary>
        void ReferenceCasePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Active")
            {
                this.RaisePropertyChanged("IsActive");

            }
        }

        

        /// <summary>
        /// Subscribes added sets and unsubscribes removed ones, so that a VOG change on any member
        /// re-sorts the collection. Replace, Move and Reset change no subscriptions, but every
        /// action still raises ReferenceSets.
        /// </summary>
        void ReferenceSets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {   
                case NotifyCollectionChangedAction.Add:
                    foreach (object v in e.NewItems)
                    {
                        ((DataVisReferenceSetView)v).PropertyChanged += new PropertyChangedEventHandler(dvrsv_PropertyChanged);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object v in e.OldItems)
                    {
                        ((DataVisReferenceSetView)v).PropertyChanged -= dvrsv_PropertyChanged;
                    }
                    break;
            }

            this.RaisePropertyChanged("ReferenceSets");
        }

        /// <summary>
        /// Visits every test view of every reference set in sorted order and calls
        /// UpdateRefSetFactor on each. A foreach over a null ReferenceSets throws, so
        /// InitReferenceSets must have run.
        /// </summary>
        public void UpdateReferenceFactors()
        {
                foreach (DataVisReferenceSetView view in this.ReferenceSets)
                {
                    foreach (DataVisCalTestView dataViewTest in view.TestViews)
                    {
                        dataViewTest.UpdateRefSetFactor();
                    }
                }
        }

        /// <summary>
        /// Writes the four limits of each test view back into the stored TestLimit with the same
        /// TestName, and leaves limits with no matching view unchanged. Nullable values are copied
        /// as they are: a view AlarmHigh of 4.5 replaces a stored 5.0, and a null in the view
        /// clears the stored value.
        /// </summary>
        public void UpdateReferenceLimits()
        {
            foreach (DataVisReferenceSetView view in this.ReferenceSets)
            {
                foreach (TestLimit limit in view.TestLimits)
                {
                    DataVisCalTestView matchingTestView = this.GetMatchingTestView(view.TestViews, limit.TestName);
                    if (matchingTestView != null)
                    {
                        this.CheckValues(limit.TestName, limit.AlarmHigh, matchingTestView.AlarmHigh.Limit, "Alarm High");
                        limit.AlarmHigh = matchingTestView.AlarmHigh.Limit;

                        this.CheckValues(limit.TestName, limit.WarnHigh, matchingTestView.WarnHigh.Limit, "Warn High");
                        limit.WarnHigh = matchingTestView.WarnHigh.Limit;

                        this.CheckValues(limit.TestName, limit.AlarmLow, matchingTestView.AlarmLow.Limit, "Alarm Low");
                        limit.AlarmLow = matchingTestView.AlarmLow.Limit;

                        this.CheckValues(limit.TestName, limit.WarnLow, matchingTestView.WarnLow.Limit, "Warn Low");
                        limit.WarnLow = matchingTestView.WarnLow.Limit;
                    }
                }
            }
        }

        private void CheckValues(String name, Double? limit1, Double? limit2, String label )
        {
            if ((limit1 != null) && (limit2 != null))
            {
                if (limit1 != limit2)
                {
                }

            }
        }

        /// <summary>
        /// Calls ResetRefSetFactor on every test view of every set; the ReferenceCase entity's own
        /// fields are not touched here.
        /// </summary>
        public void ResetReferenceCase()
        {
            foreach (DataVisReferenceSetView view in this.ReferenceSets)
            {
                
                foreach(DataVisCalTestView dataViewTest in view.TestViews)
                {
                    dataViewTest.ResetRefSetFactor();
                }
            }
        }

        /// <summary>
        /// Works in the opposite direction to UpdateReferenceLimits. It copies the stored TestLimit
        /// values, nulls included, into the matching test view and overwrites any limits edited in
        /// the view.
        /// </summary>
        public void ResetTestLimits()
        {
            foreach (DataVisReferenceSetView view in this.ReferenceSets)
            {
                foreach (TestLimit limit in view.TestLimits)
                {
                    DataVisCalTestView matchingTestView = this.GetMatchingTestView(view.TestViews, limit.TestName);
                    if (matchingTestView != null)
                    {
                       matchingTestView.AlarmHigh.Limit = limit.AlarmHigh;
                       matchingTestView.WarnHigh.Limit = limit.WarnHigh;
                       matchingTestView.AlarmLow.Limit = limit.AlarmLow;
                       matchingTestView.WarnLow.Limit = limit.WarnLow;
                    }
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first view whose TestName equals testname, compared as
        /// ordinal case-sensitive strings, or null if none matches. When names repeat, the later
        /// views are never matched.
        /// </summary>
        private DataVisCalTestView GetMatchingTestView(IEnumerable<DataVisCalTestView> testviews, String testname)
        {
            DataVisCalTestView resultView = null;

            foreach (DataVisCalTestView view in testviews)
            {
                if (view.TestName == testname)
                {
                    resultView = view;
                    break;
                }
            }
            return resultView;
        }
        #endregion

        #region EventHandling
        /// <summary>
        /// Eventhandler für Veränderungen der Eigenschaft VOG eines einzelnen DataVisReferenceSetView Elements.
        /// Verursacht eine neue Sortierung der gesamten DataVisReferenceSetView Collection.
        /// </summary>
        void dvrsv_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Failures while sorting are logged through WriteException and not rethrown, so they
            // do not propagate back into the set view that raised the event.
            try
            {
                if (e.PropertyName == "VOG")
                {
                    this.ReferenceSets.BubbleSort();
                    this.RaisePropertyChanged("ReferenceSets");
                }
            }
            catch (Exception ex)
            {
                ex.WriteException("");
            }
        }
        #endregion
        

    }
}
