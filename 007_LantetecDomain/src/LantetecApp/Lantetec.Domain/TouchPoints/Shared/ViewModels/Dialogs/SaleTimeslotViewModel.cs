/*
 * Lets the user pick a sale timeslot for one day. ReloadTimeslots asks the capacity service for
 * the slots of ItemNumber on TimeSlotDate, can narrow them to one package timeslot group, sorts
 * them by start and hands the last expired slot to the ScrollTo callback. The Today and Tomorrow
 * commands move the date and reload. The Select command closes the dialog only for a slot that is
 * not expired and has capacity. InitializeAsync runs the first load, so ItemNumber, the date and
 * the package fields should be set before it. Result is the selected slot, or the only slot when
 * just one is listed.
 */
using Alvono.Base.Extensions;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Alvono.Forms;
using Alvono.SaleModel;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.ViewModels.Dialogs
{
    public class SaleTimeslotViewModel : InputDialogViewModel<SaleTimeslot>
    {
        public ICommand GetTimeSlotTodayActionCommand { get; }
        public ICommand GetTimeSlotTomorrovActionCommand { get; }
        public ICommand TimeslotSelectedActionCommand { get; }

        private readonly ILogService _logService;
        private readonly ICapacityService _capacityService;
        private readonly IDialogService _dialogService;

        public SaleTimeslotViewModel(
            ILocalizer localizer,
            ILogService logService,
            ICapacityService capacityService,
            IDialogService dialogService,
            CommandFactory commandFactory) : base(localizer)
        {
            _logService = logService;
            _capacityService = capacityService;
            _dialogService = dialogService;

            // Today and Tomorrow both end in ReloadTimeslots, which is awaited; Select only checks
            // the selection and may close the dialog.
            GetTimeSlotTodayActionCommand = commandFactory.CreateCommand<SaleTimeslotViewModel>
                (
                "Today",
                async () => await GetTimeSlotTodayAction()
                );

            GetTimeSlotTomorrovActionCommand = commandFactory.CreateCommand<SaleTimeslotViewModel>
                (
                "Tomorrow",
                async () => await GetTimeSlotTomorrovAction()
                );

            TimeslotSelectedActionCommand = commandFactory.CreateCommand<SaleTimeslotViewModel>
               (
               "Select",
               () => TimeslotSelectedAction()
               );
        }

        private SaleTimeslot _selectedSaleTimeslot;
        private ObservableCollectionEx<SaleTimeslot> _saleTimeslots = new ObservableCollectionEx<SaleTimeslot>();
        /// <summary>
        /// Starts at the current time, but only its date part matters, since the TimeSlotDate
        /// setter ignores changes within the same day.
        /// </summary>
        private DateTime _timeSlotDate = DateTime.Now;

        private long _itemNumber;

        private Action<SaleTimeslot> _scrollTo;
        private bool _onlyOneDay;

        /// <summary>
        /// When set, only slots of this group are listed. ReloadTimeslots can fill it from
        /// TimeslotIdToMatchPackageGroup, and it then stays set for later reloads.
        /// </summary>
        private int? _packageTimeSlotGroupId;
        private int? _timeslotIdToMatchPackageGroup;

        public ObservableCollectionEx<SaleTimeslot> SaleTimeslots
        {
            get { return _saleTimeslots; }
            set
            {
                if (Equals(SaleTimeslots, value))
                {
                    return;
                }

                _saleTimeslots = value;
                // Result is derived from this list, so its change is raised along with the list.
                RaisePropertyChanged(nameof(Result));
                RaisePropertyChanged(nameof(SaleTimeslots));
            }
        }
        public SaleTimeslot SelectedSaleTimeslot
        {
            get { return _selectedSaleTimeslot; }
            set
            {
                if (Equals(_selectedSaleTimeslot, value))
                {
                    return;
                }

                _selectedSaleTimeslot = value;
                // Result falls back to this selection when the list does not hold exactly one
                // slot, so its change is raised too.
                RaisePropertyChanged(nameof(Result));
                RaisePropertyChanged(nameof(SelectedSaleTimeslot));
            }
        }
        /// <summary>
        /// Hides the base Result with a derived value. With exactly one slot listed, that slot is
        /// returned even if nothing is selected; otherwise the selection is returned, which may be
        /// null.
        /// </summary>
        public new SaleTimeslot Result
        {
            get
            {
                // If there is only one result we will use that result
                return SaleTimeslots.Count == 1
                    ? SaleTimeslots.FirstOrDefault()
                    : SelectedSaleTimeslot;
            }
        }

        public DateTime TimeSlotDate
        {
            get { return _timeSlotDate; }
            set
            {
                if (DateTime.Equals(_timeSlotDate, value))
                {
                    return;
                }

                // Only a change of calendar day is stored. For example, moving from 09:00 to 17:00
                // on the same day keeps the old value and raises nothing, while any time on the
                // next day replaces it.
                if (_timeSlotDate.Date != value.Date)
                {
                    _timeSlotDate = value;
                    RaisePropertyChanged(nameof(TimeSlotDate));
                }
            }
        }

        public long ItemNumber
        {
            get { return _itemNumber; }
            set
            {
                if (_itemNumber == value)
                {
                    return;
                }

                _itemNumber = value;
                RaisePropertyChanged(nameof(ItemNumber));
            }
        }

        public Action<SaleTimeslot> ScrollTo
        {
            get { return _scrollTo; }
            set
            {
                if (Equals(ScrollTo, value))
                {
                    return;
                }

                _scrollTo = value;
                RaisePropertyChanged(nameof(ScrollTo));
            }
        }

        public bool OnlyOneDay
        {
            get { return _onlyOneDay; }
            set
            {
                if (_onlyOneDay == value)
                {
                    return;
                }

                _onlyOneDay = value;

                // VisibleSelector is derived from OnlyOneDay, so bindings to it are told as well.
                RaisePropertyChanged(nameof(VisibleSelector));
                RaisePropertyChanged(nameof(OnlyOneDay));

            }
        }

        public bool VisibleSelector => !OnlyOneDay;

        public int? PackageTimeSlotGroupId
        {
            get { return _packageTimeSlotGroupId; }
            set
            {
                if (Equals(PackageTimeSlotGroupId, value))
                {
                    return;
                }

                _packageTimeSlotGroupId = value;
                RaisePropertyChanged(nameof(PackageTimeSlotGroupId));
            }
        }

        public int? TimeslotIdToMatchPackageGroup
        {
            get { return _timeslotIdToMatchPackageGroup; }
            set
            {
                if (Equals(TimeslotIdToMatchPackageGroup, value))
                {
                    return;
                }

                _timeslotIdToMatchPackageGroup = value;
                RaisePropertyChanged(nameof(TimeslotIdToMatchPackageGroup));
            }
        }

        public override async Task InitializeAsync()
        {            
            await ReloadTimeslots();
        }

        public async Task ReloadTimeslots()
        {
            // IsBusy is reset in the finally block, so it clears even when the service call or a
            // message dialog throws.
            IsBusy = true;

            try
            {
                // The same date is passed as both start and end, so one day's slots are requested.
                DateTime timeslotDate = TimeSlotDate;
                var data = await _capacityService.GetTimeslots(timeslotDate, timeslotDate, ItemNumber);

                // The old list and selection are dropped before the result is checked, so a failed
                // or empty load leaves an empty list and a null Result.
                SaleTimeslots.Clear();
                SelectedSaleTimeslot = null;
                RaisePropertyChanged(nameof(Result));

                if (data == null)
                {
                    await _dialogService.MessageTranslated("GetTimeslotsFail", "Message");
                    return;
                }
                
                // The group is looked up from the matching timeslot only while no group is set.
                // For example, with TimeslotIdToMatchPackageGroup 7 and slot 7 in group 3, this
                // load and every later reload filter by group 3 without looking again.
                if (!PackageTimeSlotGroupId.HasValue)
                {
                    if (TimeslotIdToMatchPackageGroup != null)
                    {
                        var matchingTimeslot = data.FirstOrDefault(t => t.TimeslotId == TimeslotIdToMatchPackageGroup);
                        if(matchingTimeslot != null)
                        {
                            PackageTimeSlotGroupId = matchingTimeslot.PackageTimeSlotGroupId;
                        }
                        else
                        {
                            _logService.Warning(this, $"Could not find timeslot {TimeslotIdToMatchPackageGroup} to match packageGroup", nameof(ReloadTimeslots));
                        }
                    }
                }

                if (PackageTimeSlotGroupId != null)
                {
                    data = data.Where(t => t.PackageTimeSlotGroupId == PackageTimeSlotGroupId).ToList();
                }

                // Also reached when the group filter removes every slot.
                if (!data.Any())
                {
                    await _dialogService.MessageTranslated("NoTimeslots", "Message");
                    return;
                }

                // Sorting by Start makes the last expired slot the latest one already past. When
                // no slot is expired, ScrollTo receives null.
                SaleTimeslots.ReplaceRange(data.OrderBy(e => e.Start));
                
                var lastTimeslot = (from l in SaleTimeslots
                                    where l.IsExpired
                                    select l)
                                    .LastOrDefault();

                ScrollTo?.Invoke(lastTimeslot);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task GetTimeSlotTodayAction()
        {
            // The setter stores only a new day, but the list is reloaded either way.
            TimeSlotDate = DateTime.Now;

            await ReloadTimeslots();
        }
        public async Task GetTimeSlotTomorrovAction()
        {
            TimeSlotDate = DateTime.Now.AddDays(1);

            await ReloadTimeslots();
        }
        public void TimeslotSelectedAction()
        {
            // Expired slots and slots without capacity leave the dialog open, and nothing else
            // happens.
            if (SelectedSaleTimeslot != null &&
                !SelectedSaleTimeslot.IsExpired &&
                SelectedSaleTimeslot.Capacity > 0)
            {
                Close(SelectedSaleTimeslot != null);
            }
        }
    }
}
