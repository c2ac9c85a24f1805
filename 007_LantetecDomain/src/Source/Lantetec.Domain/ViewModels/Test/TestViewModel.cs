/*
 * A development view model whose constructor wires the injected services into six commands, each
 * trying out one feature: GPS, specification pages, an image form dialog, progress, search and
 * auth pages, printing, and floor-to-table selection. The commands are lambdas that capture the
 * services. Results appear through dialogs or by setting ApiVersion, whose setter raises
 * PropertyChanged. LoadData and LoadUsersData refill the bound Items and Users collections from
 * their repositories; LoadData runs its work through the main thread service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Base.Base.Enums;
using Alvono.Forms;
using Alvono.Forms.Constants;
using Alvono.Forms.Extensions;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.Forms.Providers;
using Alvono.Forms.Services.FileServices;
using Alvono.Forms.ViewModels.Base;
using Alvono.Mobile.POS.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Lantetec.Domain;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.JsonContractResolvers;
using Lantetec.Domain.Models;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.ViewModels;
using Lantetec.Domain.ViewModels.Dialogs;
using QuabeZo.Shared.Static;
using Application = Xamarin.Forms.Application;
using Alvono.Forms.ViewModels.Modal;
using ImageSource = Xamarin.Forms.ImageSource;
using Item = Lantetec.Domain.Data.Partial.Item;

namespace GallaVel.ViewModels.Development
{
    public class TestViewModel : BaseDataViewModel<string>
    {
        /// <summary>
        /// Readonly references set once in the constructor; the command lambdas and the table
        /// selector dialog reuse these same instances.
        /// </summary>
        private readonly ILocalizer _localizer;
        private readonly IMainThreadService _mainThreadService;
        private readonly IGps _gpsService;
        private readonly IFloorObjectRepository _floorObjectRepository;
        private readonly IRepository<Floor> _floorRepository;
        private readonly IItemRepository _itemRepository;
        private readonly IUserRepository _userRepository;
        private readonly IDialogService _dialogService;
        private readonly IPosTicketStorage _posTicketStorage;
        private readonly FormService _formService;
        private readonly IModalPageService _modalPageService;
        private readonly IGlobalState _globalState;
        private readonly ILogService _logService;
        private readonly CommandFactory _commandFactory;
        private readonly ParkingService _parkingService;

        /// <summary>
        /// Stores all fifteen dependencies before building the commands, so every lambda finds its
        /// fields assigned when it later runs.
        /// </summary>
        public TestViewModel(IMainThreadService mainThreadService,
            IGps gpsService,
            ILocalizer localizer,
            IFloorObjectRepository floorObjectRepository,
            IRepository<Floor> floorRepository,
            IItemRepository itemRepository,
            IUserRepository userRepository,
            IDialogService dialogService,
            IPosTicketStorage posTicketStorage,
            FormService formService,
            IModalPageService modalPageService,
            IGlobalState globalState,
            ILogService logService,
            CommandFactory commandFactory, ParkingService parkingService)
        {
            _localizer = localizer;
            _mainThreadService = mainThreadService;
            _gpsService = gpsService;
            _floorObjectRepository = floorObjectRepository;
            _floorRepository = floorRepository;
            _itemRepository = itemRepository;
            _userRepository = userRepository;
            _dialogService = dialogService;
            _posTicketStorage = posTicketStorage;
            _formService = formService;
            _modalPageService = modalPageService;
            _globalState = globalState;
            _logService = logService;
            _commandFactory = commandFactory;
            _parkingService = parkingService;

            // Reads the location and shows its longitude through ApiVersion. If the GPS call or
            // reading the result throws, the catch leaves ApiVersion at its previous value.
            GetGpsCommand = new Command(async () =>
            {
                try
                {
                    var location = await _gpsService.GetLocationAsync();
                    // double.ToString uses the current culture, so a longitude of 24.5 may show as
                    // "24,5" on a device with a comma decimal separator.
                    ApiVersion = location.Longitude.ToString();
                }
                catch (Exception ex)
                {
                    
                }
            });
            // Each page is awaited, so the currency page opens only after the EUR specification
            // page's task completes, and only the second result is shown. Exceptions from either
            // page or from serialization go to Message.
            PageDialogTestCommand = new Command(async () =>
            {
                try
                {
                    var r1 = await _modalPageService.ShowSpecificationEur();

                    var r2 = await _modalPageService.ShowSpecificationCurrency();
                    // Json.NET serializes r2.Items with default settings, so a null Items becomes
                    // the text "null". A null r2 throws and lands in the catch.
                    await _dialogService.Show(JsonConvert.SerializeObject(r2.Items), Alvono.Base.Base.Enums.FontIconEnum.mdiAndroidHead);
                }
                catch (Exception ex)
                {
                    await _dialogService.Message(ex.ToString());
                }
                
            });
            // Shows a form dialog titled Images, holding a checkbox field with twelve image
            // options, a divider and a sticky note. After that dialog's task completes, it opens
            // the item form schema dialog with argument 2.
            GetApiVersionCommand = new Command(async () =>
            {

                var dialog = new ItemFormFieldsDialogViewModel(_localizer)
                {
                    DialogTitle = "Images",

                };

                string data = "iVBORw0KGgoAAAANSUhEUgAAARMAAAC3CAMAAAAGjUrGAAAAHlBMVEUhRoyuHCf///+jDyL88vH///v5//8mRoWwGiKvHCbp3domAAABEUlEQVR4nO3SuRHCABAEweMVyj9h+TcWFhjdEWxN7dzY5tcD/pAmpUlpUpqUJqVJaVKalCalSWlSmpQmpUlpUpqUJqVJaVKalCalSWlSmpQmpUlpUpqUJqVJaVKalCalSWlSmpQmpUlpUpqUJqVJaVKalCalSWlSmpQmpUlpUpqUJqVJaVJzsvlJzYdtHmzzZJs7myalSWlSmpQmpUlpUpqUJqVJaVKalCalSWlSmpQmpUlpUpqUJqVJaVKalCalSWlSmpQmpUlpUpqUJqVJaVKalCalSWlSmpQmpUlpUpqUJqVJaVKalCalSWlSmpQmpUlpUpqUJjUvtnmzzcE2AAAAAAAAAAAAAAAAAAAAAF+6ALIK6AlttAatAAAAAElFTkSuQmCC";
                string data2 = "iVBORw0KGgoAAAANSUhEUgAAARMAAAC3CAMAAAAGjUrGAAAA+VBMVEXuHCX///8LTqLtAAAAT6XzGRsAQZ782tsASKDtAAn+7+/4uboAS6HuDhoARp/uGCLtABH96ekAOJrtAA785OX0hYj6z9AAPZzybXEAOZryZWn3qav6yMn5wMH4tLb+9fb4FxT83t/zd3rwTVLvO0H2nqDzdXjxXmL0i47vNDpvi753kcGGnMefsNKxv9r1k5X0gYO/yuDM1uduQYNjgrrvKTHm5+/2oaMAKZbwRkw3Zq1VeLUaVaXxWV2QpMtDa6+ROXHcIje5L1bRJ0KiNWawMV1HR5LDLE+EPXkvSpl8Pnzu8fffITT/EgCYOGxeRIqrGlJnJ3axuNNxV58NAAAH1ElEQVR4nO2caVfbOBRALdsJCUSxswdI4iysZQmkDQzLdJkOtEza6Uz//48ZSTYk9nPsYOmcepx3P1BIlAPvVnp6kmVrBAmi/eo/IIWgEwg6gaATCDqBoBMIOoGgEwg6gaATCDqBoBMIOoGgEwg6gaATCDqBoBMIOoGgEwg6gaATCDqBoBMIOoGgEwg6gaATCDqBoBMIOoGgEwg6gaATCDqBoBMIOoGgEwg6gaATCDqBoBMIOoGgE4ick8qGEhTFogo5JzuGEhTFogo5J79TTQHZcnJsRcVqz3tCtJNNRcEoQs4JjXJi7zr1jWanszHYHERKMQZqYlGFnJPIUOnwpd1WMdJJypKslBMn0ok1fWl4ZEc66UiHoRQpJ5sxeeKl4SgyFxe3pMNQipSTeoyTlzEROXS02q58HCqRcrIR7aTY89pVotvZ1woCUYiUk2ZMrEdeu05Mu7GCQBQi5SQmVrrjtdutRTtpKAhEIVJOoqdYzTr22kVPOxq9UBCIQqSc9KKdvEw8O9FLANpWEIhCpJzEjImXon0vcgmg0UMVkahDysk+GBPF4mK5/1y0L75GayAJ0d8VBKIQLZ+Q39iHx0EnxU73gBpFm1rCgtF0f4lrwaJ20TAOd0GlZ92wNretpH+JcjQ9IdskJHeKKr3SHbdvqFgOd4USx10bH+8c9QZzRQtOeC6+KyT9S5ST2EmexdEA/aQ774HOZqXuuN/WK5vO/A3YT/gAfpcBJ2UWxzA4n7xUrlFAJ5S9+iYDTkosjnYiJ7DSr2XDSUknIXVHLZmTInv1JANO7lkch4r6iZEhJ2CLOlk+EU5Oy0rjkiGxk1sSslWUbN7RDPbu+4w4uQnW7F59st++cffse54Ewd6y+iQzTj6QkHUMq2OH1ryO9TYVN2Pq2Ew5gZd3/OsdvxOXkPWOWCtmwckdC3Yavd4NdRKGUSHk7P/vpIBOAGqd1JmTvNK4ZEjs5B0LVvM5gRdKlzvxT+JZcmItWqDtqVH0ewl1YrEsaxz42nEnPzPixGfAaJJ672KPFSLFmm1TjvHsRPxk23wuNqbt641AjcL3484z4sT2OfFq2Epza3d8NDxot9s77j6bs8O+Pxg2xte9Tt0rcrPrJGSgrMZmJp28IYHLwCut/57xr435heVMOllp7wSdrKMTX2A4dkKcSOTYrDp5notJvdndvR4fNRoXF95cPLxoNI7G+7tbnYG3t+SsiZMmcbrjQ8sr2hiLNRv/ucZLttqo0asHP5oRJ7w+8eVYymtY21fahtb2fGeJNnwLnqw44etimnQNaAXWgINMrAHFPpvK/ZMs7LPxaxlgjzqpEycT1zLE9eKY80erOyGZuDaqV0nIuYJkTsSB6w8llWFJkdhJ6yr+7NaKTsTZrfQokTh/chl7FnRVJ+IcbVVlVHIkzydnseejV3XCV0pXLZVRyZHYiShk1YydlJVsEmdyQg9bJHNCUjUVJ3eiV2dhh0ETOKEj1uY2CzlWJNnoGzMsozc5O31/WfkefdvgPiGzbYUxyZLcSeGEJ5SIaK3cx3KrXC7n82+nuQgnPJ1cpiidSDgRJ9rAycc5uU9PptfUNP/oL1dnkVSd3JJxIqq25RVK7rO50Nb8c6kUUZ2kKMNKOSm/J4HLXgvXSq1P5qIT3XzIhbZzNwomKapOpJyIwTM/Xp7r56ZWP+eGa9Fga/Oz946vHft5L21DR8aJ3prMS1mr//Bosq7x9kufR9t/awYamzrXYPU/fX1i7Z4+al6/Edv9qeomUk7E/qO7X8ATqrBgmo/fqEa/BJWwd772WSf5yxTt2NcHkWEsm6SriNXlnOjbM69EyS04MM3Puf4TdKKb3yxr4XXzI5dSY8UJuU9RwaZLOimfEnFwmPrnGHP6EKJEN99+f/S1+5t1HH6sPF0ZVtKJuIlnYFjTwBzz4zHMCRs9/pfNL7nidbq2kwRyTkRHGX7/EVBghirheTaAuHMnbd1E0onIKM4/SxTEYv7bSdnyTyDpREw950n/o91Pp2vS0aWd6NsTnhASllx5fvU4dUqknYitpVmyjlK95NcwUrXUEcg60fM8zV4m2WHO882GSZo2TjyknehVPnpOXz8CCvxuF1JIW4LVVTgp8bslyd1rh0CpMCOpuqt4jrwT94gBuX9ldNtX7ENnaStNBAqcuCnF0V81CsSIm6ToQtcCmqmA6jmffF6TGsSUM2up+OXq0XIqEA9reIUUocTRbCW/XDnLdklfhyWe6jHTV8wpQgk5VvKwyPRiFfnNBc5KibbE9+cIucm4kmcp5C6+TimUrtZDyfPwIadxdWlelGpkbw2UcCnihPB5NTLTVk/EFeTpWihhuLedX90vL2lLLZFd6/a6KGFS3Af3nSwrxfK3vJ4nXSPmvGSmKLpP0JoUwrpKqXom3h3HHYPMGNQaeF0FZJXWBzHfOKM1U8IzrfuQz8m9f1Yu53+K15trlErmGCP3fpSf+fkAKrjTDSGNtUolc6j32BNyWnXL2tL2nRg2ZGMacygwwxijinAwe8OslFq3k/XuJC7U8B6Te/Wu+myka8WcRM88Nc27FW7m/lMfrXUncbGM0fyx9c7QWMfpBkKNHe/pBGNj3YfNHGq0WbLdRyM+WF+poZEgmEcQBEEQBEEQBEEQBEEQBEEQBEEQBEEQBEEQBEEQBEEQ5JfyH1OrLP3c4bdkAAAAAElFTkSuQmCC";

                // Convert.FromBase64String throws FormatException on malformed text. Each string
                // is decoded once, and the two resulting arrays are handed to the options below.
                byte[] imageBytes = Convert.FromBase64String(data);
                byte[] imageBytes2 = Convert.FromBase64String(data2);

                // Values run from "1" to "12". Options 1 to 3 and 5 get the first array; options 4
                // and 6 to 12 get the second.
                var data_ = new List<ItemFormFieldOption> {
                    new ItemFormFieldOption {  ImageBytes = imageBytes, Value = "1" },
                    new ItemFormFieldOption {  ImageBytes = imageBytes, Value = "2" },
                    new ItemFormFieldOption {  ImageBytes = imageBytes, Value = "3" },
                    new ItemFormFieldOption {  ImageBytes = imageBytes2, Value = "4" },
                    new ItemFormFieldOption {  ImageBytes = imageBytes, Value = "5" },
                    new ItemFormFieldOption {  ImageBytes = imageBytes2, Value = "6" },
                    new ItemFormFieldOption {  ImageBytes = imageBytes2, Value = "7" },
                    new ItemFormFieldOption {  ImageBytes = imageBytes2, Value = "8" },
                    new ItemFormFieldOption {  ImageBytes = imageBytes2, Value = "9" },
                    new ItemFormFieldOption {  ImageBytes = imageBytes2, Value = "10" },
                    new ItemFormFieldOption {  ImageBytes = imageBytes2, Value = "11" },
                    new ItemFormFieldOption {  ImageBytes = imageBytes2, Value = "12" }
                };

                var field1 = new InputItemFormField(_localizer, FormFieldType.Checkbox, "Flags", 0, false, false,
                    ItemFormFieldOptionDisplayEnum.Undefined, null, data_);

                // Set after construction, so Grid2 is the display the field holds when it is added
                // to the dialog, whatever the constructor did with the Undefined argument.
                field1.OptionsViewType = ItemFormFieldOptionDisplayEnum.Grid2;

                dialog.Items.Add(field1);

                // The Divider and StickyNote entries use the other constructor, wrapping a bare
                // ItemFormField whose only set member is Type.
                dialog.Items.Add(new InputItemFormField(new ItemFormField { Type = FormFieldType.Divider }, _localizer));
                dialog.Items.Add(new InputItemFormField(new ItemFormField { Type = FormFieldType.StickyNote }, _localizer));
                // Awaited, so the schema dialog on the next call opens only after this page's task
                // completes.
                await _formService.ShowFormFieldItemsDialogPage(dialog);

                // formService is the constructor parameter, the same object stored in
                // _formService.
                await formService.ShowItemFormSchemaDialog(2);
            });

            // Runs three steps in order: a progress indicator for three seconds, a search page
            // over fixed data, then the auth dialog page. The catch rethrows with throw;, which
            // keeps the original stack trace.
            FileServiceTestCommand = new Command(async () =>
            {
                try
                {
                    _dialogService.ShowProgress(Alvono.Base.Base.Enums.FontIconEnum.mdiPrinter, "Print");
                    // Nothing else runs during the 3000 ms delay, so the progress indicator stays
                    // up for about three seconds before HideProgress.
                    await Task.Delay(3000);
                    _dialogService.HideProgress();
                    // The callback filters three fixed items with string.Contains, which is
                    // ordinal and case-sensitive. "qqqq" or an empty text matches all three, "2"
                    // matches only qqqq2, "Q" matches none, and a null text throws
                    // ArgumentNullException. The first selector returns Name and the second the
                    // quantity as text; for example, decimal.One * 3 shows as "3".
                    await _modalPageService.ShowSearchDialogPage<object>((string searchText) =>
                    {
                        var result = new List<QuantityItem>
                            {
                                new QuantityItem {Name = "qqqq1", Quantity = decimal.One},
                                new QuantityItem {Name = "qqqq2", Quantity = 2m},
                                new QuantityItem {Name = "qqqq3", Quantity = decimal.One * 3}
                            }
                            .Where(c => c.Name.Contains(searchText)).ToList<object>();

                        return Task.FromResult<IList<object>>(result);
                    }, qi => (qi as QuantityItem).Name, qi => Convert.ToString((qi as QuantityItem).Quantity),
                        "Test search page");

                    await _modalPageService.ShowAuthDialogPage(false);
                }
                catch (Exception e)
                {
                    throw;
                }
            });

            // A synchronous command that resolves IPrintService through Xamarin.Forms
            // DependencyService on each run rather than through the constructor. If no
            // implementation is registered, Get returns null and the next line throws into the
            // catch.
            PrintCommand = new Command(() =>
            {
                try
                {
                    var service = DependencyService.Get<IPrintService>();
                    service.PrintLine("Center", 1);
                    service.PrintColumnsText(new string[] { "Left align", "Right ailgn" }, new int[] { 15, 15 }, new int[] { 0, 2 });
                }
                catch (Exception e)
                {
                }
            });

            // Lets the user pick a floor, then opens the table selector as a modal page for that
            // floor's Id. Any exception, including one from reading result.Value.Id, is shown as
            // text.
            SelectDialogCommand = new Command(async () =>
            {
                try
                {
                    var floors = _floorRepository.GetAll();
                    var items = new List<Floor>();
                    foreach (var floor in floors)
                    {
                        items.Add(floor);
                    }

                    var result = await _dialogService.Select(items);
                    // The selector receives this view model's own service instances, so it works
                    // against the same repositories, ticket storage and global state.
                    var dialog = new TableSelectorDialogViewModel(_localizer, _posTicketStorage, _dialogService,
                        _globalState, _floorRepository, _floorObjectRepository, _logService, _commandFactory,
                        _parkingService)
                    {
                        FloorId = result.Value.Id
                    };
                    var res = await _dialogService.ShowModalPage(dialog);
                }
                catch (Exception e)
                {
                    await _dialogService.Message(e.ToString());
                }
            });
        }

        


        /// <summary>
        /// Starting text shown through ApiVersion until the GPS command or GetApiVersion replaces
        /// it.
        /// </summary>
        private string _apiVersion = "api version";
        private string _textToPrint = string.Concat("Test text to printer", Environment.NewLine, "New line");
        private ObservableCollection<Item> _items = new ObservableCollection<Item>();
        private ObservableCollection<User> _users = new ObservableCollection<User>();

        /// <summary>
        /// string.Equals(string, string) is ordinal and null-safe, so assigning "api version" again
        /// raises no PropertyChanged, while assigning "API version" does.
        /// </summary>
        public string ApiVersion
        {
            get { return _apiVersion; }
            set
            {
                if(string.Equals(_apiVersion, value)) return;
                _apiVersion = value;
                RaisePropertyChanged();
            }
        }

        public string TextToPrint
        {
            get { return _textToPrint; }
            set
            {
                if (string.Equals(_textToPrint, value)) return;
                _textToPrint = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// JsonIgnore keeps the command properties out of Json.NET serialization of this view
        /// model.
        /// </summary>
        [JsonIgnore]
        public System.Windows.Input.ICommand GetApiVersionCommand { get; }

        [JsonIgnore]
        public System.Windows.Input.ICommand FileServiceTestCommand { get; }

        [JsonIgnore]
        public ICommand ReloadDataCommand { get; }

        [JsonIgnore]
        public System.Windows.Input.ICommand LoadUsersDataCommand { get; }

        [JsonIgnore]
        public System.Windows.Input.ICommand SelectDialogCommand { get; }
        [JsonIgnore]
        public System.Windows.Input.ICommand GetGpsCommand { get; }
        [JsonIgnore]
        public ICommand PrintCommand { get; }

        [JsonIgnore]
        public ICommand PageDialogTestCommand { get; }

        /// <summary>
        /// The delegate passed to BeginInvokeOnMainThreadAsync does all the work: it clears Items,
        /// reads the repository, toasts the item count and adds each item. The surrounding try
        /// covers what surfaces through the awaited call.
        /// </summary>
        public async Task LoadData()
        {
            try
            {
                await _mainThreadService.BeginInvokeOnMainThreadAsync(() =>
                {
                    Items.Clear();

                    // l holds the difference of two Environment.TickCount readings in
                    // milliseconds, first around GetAll and then around the copy loop.
                    int l = Environment.TickCount;
                    var result = _itemRepository.GetAll();
                    l = Environment.TickCount - l;
                    // Shows the count as a long toast before any item is added; for example, 250
                    // items shows "250".
                    _dialogService.ToastLong(result.Count.ToString());

                    l = Environment.TickCount;
                    // Adding one item at a time raises one CollectionChanged event per item on the
                    // bound collection.
                    foreach (var item in result)
                    {
                        Items.Add(item);
                    }
                    l = Environment.TickCount - l;
                    // The work is synchronous, so a completed task satisfies the Task-returning
                    // delegate.
                    return Task.CompletedTask;
                });
            }
            catch (Exception e)
            {
            }
        }


        /// <summary>
        /// Refills Users from the user repository on whatever thread calls it, without going
        /// through the main thread service. If GetAll throws, Users stays empty because it was
        /// cleared first; a failure inside the loop keeps the users added so far.
        /// </summary>
        public void LoadUsersData()
        {

            try
            {
                Users.Clear();
                var result = _userRepository.GetAll();
                foreach (var item in result)
                {
                    Users.Add(item);
                }
            }
            catch (Exception e)
            {
            }


        }
        /// <summary>
        /// Builds BosApiService with eight null arguments and puts the returned version into
        /// ApiVersion. On failure the exception text takes its place, so a bound display shows the
        /// error instead.
        /// </summary>
        private async Task GetApiVersion()
        {
            try
            {
                var apiService = new BosApiService(null, null, null, null, null, null, null, null);
                ApiVersion = await  apiService.GetVersion();
            }
            catch (Exception e)
            {
                ApiVersion = e.ToString();
            }
        }

        /// <summary>
        /// Equals(Items, value) resolves to object.Equals, which compares the collections by
        /// reference. Assigning a new collection with the same items still raises PropertyChanged;
        /// assigning the current instance does not.
        /// </summary>
        public ObservableCollection<Item> Items
        {
            get { return _items; }
            set
            {
                if (Equals(Items, value)) return;
                _items = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<User> Users
        {
            get { return _users; }
            set
            {
                if (Equals(Users, value)) return;
                _users = value;
                RaisePropertyChanged();
            }
        }

        private ImageSource _imageSource;

        /// <summary>
        /// object.Equals handles null on either side, so setting an already null source to null
        /// raises nothing.
        /// </summary>
        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set
            {
                if (Equals(_imageSource, value)) return;
                _imageSource = value;
                RaisePropertyChanged();
            }
        }
    }
    /// <summary>
    /// A title and description pair whose ToString joins both with " - ".
    /// </summary>
    public class TestItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public override string ToString()
        {
            // String concatenation treats null as empty: Title "A" with a null Description gives
            // "A - ", and two nulls give " - ".
            return Title + " - " + Description;
        }
    }
}
