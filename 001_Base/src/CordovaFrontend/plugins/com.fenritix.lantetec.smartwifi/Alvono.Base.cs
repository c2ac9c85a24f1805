/*
 * Declares integer-backed enumerations, grouped by regions into two namespaces, that hold sets of
 * named options such as icons, access codes, kitchen states, environments, billing, cash counting,
 * payment terminals, fiscalization and order handling. None of the types has methods or shared
 * state, so the meaning of each member lies only in the integer it holds. A member without an
 * initializer takes the previous member's value plus one, and the first such member starts at 0.
 * Inserting or reordering such members therefore shifts every later value. Many enums give one
 * value several names, so parsing accepts any of the names, while turning a value back into text
 * yields only one of them, and which one is not fixed.
 */
using System;


#region Alvono.Base.Base.Enums.FontIcon


namespace Alvono.Base.Base.Enums
{

  /// <summary>
  /// FontIcon enumeration
  /// </summary>
  public enum FontIconEnum
  {
    /// <summary>
    /// None has no initializer and comes first, so it is 0. That is also the value of any field of
    /// this type that was never assigned. Every other member here is an explicit number of at least
    /// 57344 or an alias of one, so no other name shares 0.
    /// </summary>
    None,
    /// <summary>
    /// From here on, every member carries an explicit number or refers to another member. The order
    /// of the list therefore never affects a value, which is why entries like this one can sit
    /// ahead of the rest without shifting anything.
    /// </summary>
    Eur = 59686,
    Cutlery = 61779,
    Three_dimenstion_rotation = 59469,
    Ac_unit = 60219,
    Access_alarm = 57744,
    Access_alarms = 57745,
    Access_time = 57746,
    Accessibility = 59470,
    Accessible = 59668,
    Account_balance = 59471,
    Account_balance_wallet = 59472,
    Account_box = 59473,
    AccountCircle = 59475,
    Adb = 58894,
    Add = 57669,
    Add_a_photo = 58425,
    Add_alarm = 57747,
    Add_alert = 57347,
    Add_box = 57670,
    Add_circle = 57671,
    AddCircleOutline = 57672,
    Add_location = 58727,
    AddShoppingCart = 59476,
    Add_to_photos = 58269,
    Add_to_queue = 57436,
    Adjust = 58270,
    Airline_seat_flat = 58928,
    Airline_seat_flat_angled = 58929,
    Airline_seat_individual_suite = 58930,
    Airline_seat_legroom_extra = 58931,
    Airline_seat_legroom_normal = 58932,
    Airline_seat_legroom_reduced = 58933,
    Airline_seat_recline_extra = 58934,
    Airline_seat_recline_normal = 58935,
    Airplanemode_active = 57749,
    Airplanemode_inactive = 57748,
    Airplay = 57429,
    Airport_shuttle = 60220,
    Alarm = 59477,
    Alarm_add = 59478,
    Alarm_off = 59479,
    Alarm_on = 59480,
    Album = 57369,
    All_inclusive = 60221,
    All_out = 59659,
    Android = 59481,
    Announcement = 59482,
    Apps = 58819,
    Archive = 57673,
    Arrow_back = 58820,
    Arrow_downward = 58843,
    Arrow_drop_down = 58821,
    Arrow_drop_down_circle = 58822,
    Arrow_drop_up = 58823,
    Arrow_forward = 58824,
    Arrow_upward = 58840,
    Art_track = 57440,
    Aspect_ratio = 59483,
    Assessment = 59484,
    Assignment = 59485,
    Assignment_ind = 59486,
    Assignment_late = 59487,
    Assignment_return = 59488,
    Assignment_returned = 59489,
    Assignment_turned_in = 59490,
    Assistant = 58271,
    Assistant_photo = 58272,
    Attach_file = 57894,
    Attach_money = 57895,
    Attachment = 58044,
    Audiotrack = 58273,
    Autorenew = 59491,
    Av_timer = 57371,
    Backspace = 57674,
    Backup = 59492,
    Battery_alert = 57756,
    Battery_charging_full = 57763,
    Battery_full = 57764,
    Battery_std = 57765,
    Battery_unknown = 57766,
    Beach_access = 60222,
    Beenhere = 58669,
    Block = 57675,
    Bluetooth = 57767,
    Bluetooth_audio = 58895,
    Bluetooth_connected = 57768,
    Bluetooth_disabled = 57769,
    Bluetooth_searching = 57770,
    Blur_circular = 58274,
    Blur_linear = 58275,
    Blur_off = 58276,
    Blur_on = 58277,
    Book = 59493,
    Bookmark = 59494,
    Bookmark_border = 59495,
    Border_all = 57896,
    Border_bottom = 57897,
    Border_clear = 57898,
    Border_color = 57899,
    Border_horizontal = 57900,
    Border_inner = 57901,
    Border_left = 57902,
    Border_outer = 57903,
    Border_right = 57904,
    Border_style = 57905,
    Border_top = 57906,
    Border_vertical = 57907,
    Brightness_1 = 58278,
    Brightness_2 = 58279,
    Brightness_3 = 58280,
    Brightness_4 = 58281,
    Brightness_5 = 58282,
    Brightness_6 = 58283,
    Brightness_7 = 58284,
    Brightness_auto = 57771,
    Brightness_high = 57772,
    Brightness_low = 57773,
    Brightness_medium = 57774,
    Broken_image = 58285,
    Brush = 58286,
    Bug_report = 59496,
    Build = 59497,
    Business = 57519,
    Business_center = 60223,
    Cached = 59498,
    Cake = 59369,
    Call = 57520,
    Call_end = 57521,
    Call_made = 57522,
    Call_merge = 57523,
    Call_missed = 57524,
    Call_missed_outgoing = 57572,
    Call_received = 57525,
    CallSplit = 57526,
    Camera = 58287,
    Camera_alt = 58288,
    Camera_enhance = 59644,
    Camera_front = 58289,
    Camera_rear = 58290,
    Camera_roll = 58291,
    Cancel = 58825,
    CardGiftcard = 59638,
    Card_membership = 59639,
    Card_travel = 59640,
    Casino = 60224,
    Cast = 58119,
    Cast_connected = 58120,
    Center_focus_strong = 58292,
    Center_focus_weak = 58293,
    Change_history = 59499,
    Chat = 57527,
    Chat_bubble = 57546,
    Chat_bubble_outline = 57547,
    Check = 58826,
    Check_box = 59444,
    Check_box_outline_blank = 59445,
    Check_circle = 59500,
    Chevron_left = 58827,
    Chevron_right = 58828,
    Child_care = 60225,
    Child_friendly = 60226,
    Chrome_reader_mode = 59501,
    Class = 59502,
    Clear = 57676,
    Clear_all = 57528,
    Close = 58829,
    Closed_caption = 57372,
    Cloud = 58045,
    Cloud_circle = 58046,
    Cloud_done = 58047,
    Cloud_download = 58048,
    Cloud_off = 58049,
    Cloud_queue = 58050,
    Cloud_upload = 58051,
    Code = 59503,
    Collections = 58294,
    Collections_bookmark = 58417,
    Color_lens = 58295,
    Colorize = 58296,
    Comment = 57529,
    Compare = 58297,
    Compare_arrows = 59669,
    Computer = 58122,
    Confirmation_number = 58936,
    Contact_mail = 57552,
    Contact_phone = 57551,
    Contacts = 57530,
    Content_copy = 57677,
    Content_cut = 57678,
    Content_paste = 57679,
    Control_point = 58298,
    Control_point_duplicate = 58299,
    Copyright = 59660,
    Create = 57680,
    Create_new_folder = 58060,
    CreditCard = 59504,
    Crop = 58302,
    /// <summary>
    /// Values do not follow name order. Crop is 58302, while Crop_16_9 is 58300 and Crop_3_2 is
    /// 58301, so a member's number cannot be worked out from its neighbours or its name.
    /// </summary>
    Crop_16_9 = 58300,
    Crop_3_2 = 58301,
    Crop_5_4 = 58303,
    Crop_7_5 = 58304,
    Crop_din = 58305,
    Crop_free = 58306,
    Crop_landscape = 58307,
    Crop_original = 58308,
    Crop_portrait = 58309,
    Crop_rotate = 58423,
    Crop_square = 58310,
    Dashboard = 59505,
    Data_usage = 57775,
    Date_range = 59670,
    Dehaze = 58311,
    Delete = 59506,
    Description = 59507,
    Desktop_mac = 58123,
    Desktop_windows = 58124,
    Details = 58312,
    DeveloperBoard = 58125,
    Developer_mode = 57776,
    Device_hub = 58165,
    Devices = 57777,
    Devices_other = 58167,
    Dialer_sip = 57531,
    Dialpad = 57532,
    Directions = 58670,
    Directions_bike = 58671,
    Directions_boat = 58674,
    DirectionsBus = 58672,
    DirectionsCar = 58673,
    Directions_railway = 58676,
    Directions_run = 58726,
    Directions_subway = 58675,
    Directions_transit = 58677,
    Directions_walk = 58678,
    Disc_full = 58896,
    Dns = 59509,
    Do_not_disturb = 58898,
    Do_not_disturb_alt = 58897,
    Dock = 58126,
    Domain = 59374,
    Done = 59510,
    Done_all = 59511,
    Donut_large = 59671,
    Donut_small = 59672,
    Drafts = 57681,
    Drag_handle = 57949,
    Drive_eta = 58899,
    Dvr = 57778,
    Edit = 58313,
    Edit_location = 58728,
    Eject = 59643,
    Email = 57534,
    Enhanced_encryption = 58943,
    Equalizer = 57373,
    Error = 57344,
    Error_outline = 57345,
    Event = 59512,
    Event_available = 58900,
    Event_busy = 58901,
    Event_note = 58902,
    Event_seat = 59651,
    Exit_to_app = 59513,
    Expand_less = 58830,
    Expand_more = 58831,
    Explicit = 57374,
    Explore = 59514,
    Exposure = 58314,
    Exposure_neg_1 = 58315,
    Exposure_neg_2 = 58316,
    Exposure_plus_1 = 58317,
    Exposure_plus_2 = 58318,
    Exposure_zero = 58319,
    Extension = 59515,
    Face = 59516,
    Fast_forward = 57375,
    Fast_rewind = 57376,
    Favorite = 59517,
    Favorite_border = 59518,
    Feedback = 59519,
    Fiber_dvr = 57437,
    Fiber_manual_record = 57441,
    Fiber_new = 57438,
    Fiber_pin = 57450,
    Fiber_smart_record = 57442,
    File_download = 58052,
    File_upload = 58054,
    /// <summary>
    /// Filter is 58323, which lies between Filter_3 (58322) and Filter_4 (58324). This is one more
    /// case where a value cannot be inferred from the names around it.
    /// </summary>
    Filter = 58323,
    Filter_1 = 58320,
    Filter_2 = 58321,
    Filter_3 = 58322,
    Filter_4 = 58324,
    Filter_5 = 58325,
    Filter_6 = 58326,
    Filter_7 = 58327,
    Filter_8 = 58328,
    Filter_9 = 58329,
    Filter_9_plus = 58330,
    Filter_b_and_w = 58331,
    Filter_center_focus = 58332,
    Filter_drama = 58333,
    Filter_frames = 58334,
    Filter_hdr = 58335,
    Filter_list = 57682,
    Filter_none = 58336,
    Filter_tilt_shift = 58338,
    Filter_vintage = 58339,
    Find_in_page = 59520,
    Find_replace = 59521,
    Fingerprint = 59661,
    Fitness_center = 60227,
    Flag = 57683,
    Flare = 58340,
    Flash_auto = 58341,
    Flash_off = 58342,
    Flash_on = 58343,
    Flight = 58681,
    Flight_land = 59652,
    Flight_takeoff = 59653,
    Flip = 58344,
    Flip_to_back = 59522,
    Flip_to_front = 59523,
    Folder = 58055,
    Folder_open = 58056,
    Folder_shared = 58057,
    Folder_special = 58903,
    Font_download = 57703,
    Format_align_center = 57908,
    Format_align_justify = 57909,
    Format_align_left = 57910,
    Format_align_right = 57911,
    Format_bold = 57912,
    Format_clear = 57913,
    Format_color_fill = 57914,
    Format_color_reset = 57915,
    Format_color_text = 57916,
    Format_indent_decrease = 57917,
    Format_indent_increase = 57918,
    Format_italic = 57919,
    Format_line_spacing = 57920,
    Format_list_bulleted = 57921,
    Format_list_numbered = 57922,
    Format_paint = 57923,
    Format_quote = 57924,
    Format_shapes = 57950,
    Format_size = 57925,
    Format_strikethrough = 57926,
    Format_textdirection_l_to_r = 57927,
    Format_textdirection_r_to_l = 57928,
    Format_underlined = 57929,
    Forum = 57535,
    Forward = 57684,
    Forward_10 = 57430,
    Forward_30 = 57431,
    Forward_5 = 57432,
    Free_breakfast = 60228,
    Fullscreen = 58832,
    Fullscreen_exit = 58833,
    Functions = 57930,
    Gamepad = 58127,
    Games = 57377,
    Gavel = 59662,
    Gesture = 57685,
    Get_app = 59524,
    Gif = 59656,
    Golf_course = 60229,
    Gps_fixed = 57779,
    Gps_not_fixed = 57780,
    Gps_off = 57781,
    Grade = 59525,
    Gradient = 58345,
    Grain = 58346,
    GraphEq = 57784,
    Grid_off = 58347,
    Grid_on = 58348,
    Group = 59375,
    Group_add = 59376,
    Group_work = 59526,
    Hd = 57426,
    Hdr_off = 58349,
    Hdr_on = 58350,
    Hdr_strong = 58353,
    Hdr_weak = 58354,
    Headset = 58128,
    Headset_mic = 58129,
    Healing = 58355,
    Hearing = 57379,
    Help = 59527,
    Help_outline = 59645,
    High_quality = 57380,
    Highlight = 57951,
    Highlight_off = 59528,
    History = 59529,
    Home = 59530,
    Hot_tub = 60230,
    Hotel = 58682,
    Hourglass_empty = 59531,
    Hourglass_full = 59532,
    Http = 59650,
    Https = 59533,
    Image = 58356,
    Image_aspect_ratio = 58357,
    Import_contacts = 57568,
    Import_export = 57539,
    Important_devices = 59666,
    Inbox = 57686,
    Indeterminate_check_box = 59657,
    Info = 59534,
    InfoOutline = 59535,
    Input = 59536,
    InsertChart = 57931,
    Insert_comment = 57932,
    Insert_drive_file = 57933,
    Insert_emoticon = 57934,
    Insert_invitation = 57935,
    Insert_link = 57936,
    Insert_photo = 57937,
    Invert_colors = 59537,
    Invert_colors_off = 57540,
    Iso = 58358,
    Keyboard = 58130,
    Keyboard_arrow_down = 58131,
    Keyboard_arrow_left = 58132,
    Keyboard_arrow_right = 58133,
    Keyboard_arrow_up = 58134,
    Keyboard_backspace = 58135,
    Keyboard_capslock = 58136,
    Keyboard_hide = 58138,
    Keyboard_return = 58139,
    Keyboard_tab = 58140,
    Keyboard_voice = 58141,
    Kitchen = 60231,
    Label = 59538,
    Label_outline = 59539,
    Landscape = 58359,
    Language = 59540,
    Laptop = 58142,
    Laptop_chromebook = 58143,
    Laptop_mac = 58144,
    Laptop_windows = 58145,
    Launch = 59541,
    Layers = 58683,
    Layers_clear = 58684,
    Leak_add = 58360,
    Leak_remove = 58361,
    Lens = 58362,
    Library_add = 57390,
    Library_books = 57391,
    Library_music = 57392,
    Lightbulb_outline = 59663,
    Line_style = 59673,
    Line_weight = 59674,
    Linear_scale = 57952,
    Link = 57687,
    Linked_camera = 58424,
    List = 59542,
    Live_help = 57542,
    Live_tv = 58937,
    Local_activity = 58687,
    Local_airport = 58685,
    Local_atm = 58686,
    Local_bar = 58688,
    Local_cafe = 58689,
    Local_car_wash = 58690,
    Local_convenience_store = 58691,
    Local_dining = 58710,
    Local_drink = 58692,
    Local_florist = 58693,
    Local_gas_station = 58694,
    Local_grocery_store = 58695,
    Local_hospital = 58696,
    Local_hotel = 58697,
    Local_laundry_service = 58698,
    Local_library = 58699,
    Local_mall = 58700,
    Local_movies = 58701,
    Local_offer = 58702,
    Local_parking = 58703,
    Local_pharmacy = 58704,
    Local_phone = 58705,
    Local_pizza = 58706,
    Local_play = 58707,
    Local_post_office = 58708,
    Local_printshop = 58709,
    Local_see = 58711,
    Local_shipping = 58712,
    Local_taxi = 58713,
    Location_city = 59377,
    Location_disabled = 57782,
    Location_off = 57543,
    Location_on = 57544,
    Location_searching = 57783,
    Lock = 59543,
    Lock_open = 59544,
    Lock_outline = 59545,
    Looks = 58364,
    Looks_3 = 58363,
    Looks_4 = 58365,
    Looks_5 = 58366,
    Looks_6 = 58367,
    Looks_one = 58368,
    Looks_two = 58369,
    Loop = 57384,
    Loupe = 58370,
    Loyalty = 59546,
    Mail = 57688,
    Mail_outline = 57569,
    Map = 58715,
    Markunread = 57689,
    Markunread_mailbox = 59547,
    Memory = 58146,
    Menu = 58834,
    Merge_type = 57938,
    Message = 57545,
    Mic = 57385,
    Mic_none = 57386,
    Mic_off = 57387,
    Mms = 58904,
    Mode_comment = 57939,
    Mode_edit = 57940,
    Money_off = 57948,
    Monochrome_photos = 58371,
    Mood = 59378,
    Mood_bad = 59379,
    More = 58905,
    More_horiz = 58835,
    More_vert = 58836,
    Motorcycle = 59675,
    Mouse = 58147,
    Move_to_inbox = 57704,
    Movie = 57388,
    Movie_creation = 58372,
    Movie_filter = 58426,
    Music_note = 58373,
    Music_video = 57443,
    My_location = 58716,
    Nature = 58374,
    Nature_people = 58375,
    Navigate_before = 58376,
    Navigate_next = 58377,
    Navigation = 58717,
    Near_me = 58729,
    Network_cell = 57785,
    Network_check = 58944,
    Network_locked = 58906,
    Network_wifi = 57786,
    New_releases = 57393,
    Next_week = 57706,
    Nfc = 57787,
    No_encryption = 58945,
    No_sim = 57548,
    Not_interested = 57395,
    Note_add = 59548,
    Notifications = 59380,
    Notifications_active = 59383,
    Notifications_none = 59381,
    Notifications_off = 59382,
    Notifications_paused = 59384,
    Offline_pin = 59658,
    Ondemand_video = 58938,
    Opacity = 59676,
    Open_in_browser = 59549,
    Open_in_new = 59550,
    Open_with = 59551,
    Pages = 59385,
    Pageview = 59552,
    Palette = 58378,
    Pan_tool = 59685,
    Panorama = 58379,
    Panorama_fish_eye = 58380,
    Panorama_horizontal = 58381,
    Panorama_vertical = 58382,
    Panorama_wide_angle = 58383,
    Party_mode = 59386,
    Pause = 57396,
    Pause_circle_filled = 57397,
    Pause_circle_outline = 57398,
    Payment = 59553,
    People = 59387,
    People_outline = 59388,
    Perm_camera_mic = 59554,
    Perm_contact_calendar = 59555,
    Perm_data_setting = 59556,
    Perm_device_information = 59557,
    Perm_identity = 59558,
    Perm_media = 59559,
    Perm_phone_msg = 59560,
    Perm_scan_wifi = 59561,
    Person = 59389,
    Person_add = 59390,
    Person_outline = 59391,
    Person_pin = 58714,
    Person_pin_circle = 58730,
    Personal_video = 58939,
    Pets = 59677,
    Phone = 57549,
    Phone_android = 58148,
    Phone_bluetooth_speaker = 58907,
    Phone_forwarded = 58908,
    Phone_in_talk = 58909,
    Phone_iphone = 58149,
    Phone_locked = 58910,
    Phone_missed = 58911,
    Phone_paused = 58912,
    Phonelink = 58150,
    Phonelink_erase = 57563,
    Phonelink_lock = 57564,
    Phonelink_off = 58151,
    Phonelink_ring = 57565,
    Phonelink_setup = 57566,
    Photo = 58384,
    Photo_album = 58385,
    Photo_camera = 58386,
    Photo_filter = 58427,
    Photo_library = 58387,
    Photo_size_select_actual = 58418,
    Photo_size_select_large = 58419,
    Photo_size_select_small = 58420,
    Picture_as_pdf = 58389,
    Picture_in_picture = 59562,
    Picture_in_picture_alt = 59665,
    Pin_drop = 58718,
    Place = 58719,
    Play_arrow = 57399,
    Play_circle_filled = 57400,
    Play_circle_outline = 57401,
    Play_for_work = 59654,
    Playlist_add = 57403,
    Playlist_add_check = 57445,
    Playlist_play = 57439,
    Plus_one = 59392,
    Poll = 59393,
    Polymer = 59563,
    Pool = 60232,
    Portable_wifi_off = 57550,
    Portrait = 58390,
    Power = 58940,
    Power_input = 58166,
    Power_settings_new = 59564,
    Pregnant_woman = 59678,
    Present_to_all = 57567,
    Print = 59565,
    Public = 59403,
    Publish = 57941,
    Query_builder = 59566,
    Question_answer = 59567,
    Queue = 57404,
    Queue_music = 57405,
    Queue_play_next = 57446,
    Radio = 57406,
    Radio_button_checked = 59447,
    Radio_button_unchecked = 59446,
    Rate_review = 58720,
    Receipt = 59568,
    Recent_actors = 57407,
    Record_voice_over = 59679,
    Redeem = 59569,
    Redo = 57690,
    Refresh = 58837,
    Remove = 57691,
    Remove_circle = 57692,
    RemoveCircleOutline = 57693,
    Remove_from_queue = 57447,
    Remove_red_eye = 58391,
    Reorder = 59646,
    Repeat = 57408,
    Repeat_one = 57409,
    Replay = 57410,
    Replay_10 = 57433,
    Replay_30 = 57434,
    Replay_5 = 57435,
    Reply = 57694,
    Reply_all = 57695,
    Report = 57696,
    Report_problem = 59570,
    Restaurant_menu = 58721,
    Restore = 59571,
    Ring_volume = 57553,
    Room = 59572,
    Room_service = 60233,
    Rotate_90_degrees_ccw = 58392,
    Rotate_left = 58393,
    Rotate_right = 58394,
    Rounded_corner = 59680,
    Router = 58152,
    Rowing = 59681,
    Rv_hookup = 58946,
    Satellite = 58722,
    Save = 57697,
    Scanner = 58153,
    Schedule = 59573,
    School = 59404,
    Screen_lock_landscape = 57790,
    Screen_lock_portrait = 57791,
    Screen_lock_rotation = 57792,
    Screen_rotation = 57793,
    Screen_share = 57570,
    Sd_card = 58915,
    Sd_storage = 57794,
    Search = 59574,
    Security = 58154,
    Select_all = 57698,
    Send = 57699,
    Settings = 59576,
    Settings_applications = 59577,
    Settings_backup_restore = 59578,
    Settings_bluetooth = 59579,
    Settings_brightness = 59581,
    Settings_cell = 59580,
    Settings_ethernet = 59582,
    Settings_input_antenna = 59583,
    Settings_input_component = 59584,
    Settings_input_composite = 59585,
    Settings_input_hdmi = 59586,
    Settings_input_svideo = 59587,
    Settings_overscan = 59588,
    Settings_phone = 59589,
    Settings_power = 59590,
    Settings_remote = 59591,
    Settings_system_daydream = 57795,
    Settings_voice = 59592,
    Share = 59405,
    Shop = 59593,
    Shop_two = 59594,
    Shopping_basket = 59595,
    ShoppingCart = 59596,
    Short_text = 57953,
    Shuffle = 57411,
    Signal_cellular_4_bar = 57800,
    Signal_cellular_connected_no_internet_4_bar = 57805,
    Signal_cellular_no_sim = 57806,
    Signal_cellular_null = 57807,
    Signal_cellular_off = 57808,
    Signal_wifi_4_bar = 57816,
    Signal_wifi_4_bar_lock = 57817,
    Signal_wifi_off = 57818,
    Sim_card = 58155,
    Sim_card_alert = 58916,
    Skip_next = 57412,
    Skip_previous = 57413,
    Slideshow = 58395,
    Slow_motion_video = 57448,
    Smartphone = 58156,
    Smoke_free = 60234,
    Smoking_rooms = 60235,
    Sms = 58917,
    Sms_failed = 58918,
    Snooze = 57414,
    Sort = 57700,
    Sort_by_alpha = 57427,
    Spa = 60236,
    Space_bar = 57942,
    Speaker = 58157,
    Speaker_group = 58158,
    Speaker_notes = 59597,
    Speaker_phone = 57554,
    Spellcheck = 59598,
    Star = 59448,
    Star_border = 59450,
    Star_half = 59449,
    Stars = 59600,
    Stay_current_landscape = 57555,
    Stay_current_portrait = 57556,
    Stay_primary_landscape = 57557,
    Stay_primary_portrait = 57558,
    Stop = 57415,
    Stop_screen_share = 57571,
    Storage = 57819,
    Store = 59601,
    Store_mall_directory = 58723,
    Straighten = 58396,
    Strikethrough_s = 57943,
    Style = 58397,
    Subdirectory_arrow_left = 58841,
    Subdirectory_arrow_right = 58842,
    Subject = 59602,
    Subscriptions = 57444,
    Subtitles = 57416,
    Supervisor_account = 59603,
    Surround_sound = 57417,
    Swap_calls = 57559,
    Swap_horiz = 59604,
    Swap_vert = 59605,
    Swap_vertical_circle = 59606,
    Switch_camera = 58398,
    Switch_video = 58399,
    Sync = 58919,
    Sync_disabled = 58920,
    Sync_problem = 58921,
    System_update = 58922,
    System_update_alt = 59607,
    Tab = 59608,
    Tab_unselected = 59609,
    Tablet = 58159,
    Tablet_android = 58160,
    Tablet_mac = 58161,
    Tag_faces = 58400,
    Tap_and_play = 58923,
    Terrain = 58724,
    Text_fields = 57954,
    Text_format = 57701,
    Textsms = 57560,
    Texture = 58401,
    Theaters = 59610,
    Thumb_down = 59611,
    Thumb_up = 59612,
    Thumbs_up_down = 59613,
    Time_to_leave = 58924,
    Timelapse = 58402,
    Timeline = 59682,
    Timer = 58405,
    Timer_10 = 58403,
    Timer_3 = 58404,
    Timer_off = 58406,
    Toc = 59614,
    Today = 59615,
    Toll = 59616,
    Tonality = 58407,
    Touch_app = 59667,
    Toys = 58162,
    Track_changes = 59617,
    Traffic = 58725,
    Transform = 58408,
    Translate = 59618,
    Trending_down = 59619,
    Trending_flat = 59620,
    Trending_up = 59621,
    Tune = 58409,
    Turned_in = 59622,
    Turned_in_not = 59623,
    Tv = 58163,
    Unarchive = 57705,
    Undo = 57702,
    Unfold_less = 58838,
    Unfold_more = 58839,
    Update = 59683,
    Usb = 57824,
    Verified_user = 59624,
    Vertical_align_bottom = 57944,
    Vertical_align_center = 57945,
    Vertical_align_top = 57946,
    Vibration = 58925,
    Video_library = 57418,
    Videocam = 57419,
    Videocam_off = 57420,
    Videogame_asset = 58168,
    View_agenda = 59625,
    View_array = 59626,
    View_carousel = 59627,
    View_column = 59628,
    View_comfy = 58410,
    View_compact = 58411,
    View_day = 59629,
    View_headline = 59630,
    View_list = 59631,
    View_module = 59632,
    View_quilt = 59633,
    View_stream = 59634,
    View_week = 59635,
    Vignette = 58421,
    Visibility = 59636,
    Visibility_off = 59637,
    Voice_chat = 58926,
    Voicemail = 57561,
    Volume_down = 57421,
    Volume_mute = 57422,
    Volume_off = 57423,
    Volume_up = 57424,
    Vpn_key = 57562,
    Vpn_lock = 58927,
    Wallpaper = 57788,
    Warning = 57346,
    Watch = 58164,
    Watch_later = 59684,
    Wb_auto = 58412,
    Wb_cloudy = 58413,
    Wb_incandescent = 58414,
    Wb_iridescent = 58422,
    Wb_sunny = 58416,
    Wc = 58941,
    Web = 57425,
    Web_asset = 57449,
    Weekend = 57707,
    Whatshot = 59406,
    Widgets = 57789,
    Wifi = 58942,
    Wifi_lock = 57825,
    Wifi_tethering = 57826,
    Work = 59641,
    Wrap_text = 57947,
    Zoutube_searched_for = 59642,
    Zoom_in = 59647,
    Zoom_out = 59648,
    Zoom_out_map = 58731,
    Sentiment_very_dissatisfied = 59409,
    /// <summary>
    /// Clock repeats Schedule's literal 59573 rather than naming Schedule. The two are equal today,
    /// but changing Schedule's number would leave Clock behind. ToString on 59573 may print either
    /// name.
    /// </summary>
    Clock = 59573,
    /// <summary>
    /// This uses the same literal as Warning, 57346. Comparing it with Warning gives true, because
    /// enum equality compares the underlying integers, not the names.
    /// </summary>
    exclamation_triangle = 57346,
    /// <summary>
    /// This carries 59528, the same number as Highlight_off. A switch statement cannot have case
    /// labels for both names, since the compiler sees them as the same constant.
    /// </summary>
    IosCloseCircleOutline = 59528,
    /// <summary>
    /// This is 58919, equal to Sync, so Enum.Parse of either name returns the same value.
    /// </summary>
    IosSync = 58919,
    /// <summary>
    /// This refers to Info by name rather than by number, so it always follows whatever Info holds
    /// (59534 here), unlike the literal copies above it.
    /// </summary>
    InfoSmall = Info,
    /// <summary>
    /// This aliases Check, so it is 58826. A member added after it without an initializer would get
    /// 58827, which Chevron_left already holds, creating an accidental alias.
    /// </summary>
    TickSmall = Check
  }
} // end namespace

#endregion


#region Alvono.Base.Base.Enums.ItemFormFieldOptionDisplay


namespace Alvono.Base.Base.Enums
{

  /// <summary>
  /// ItemFormFieldOptionDisplay enumeration
  /// </summary>
  public enum ItemFormFieldOptionDisplayEnum
  {
    /// <summary>
    /// These members are numbered implicitly from Combo at 0 through Toggle at 5. A zeroed value
    /// reads as Combo, and inserting a member shifts every later number.
    /// </summary>
    Combo,
    Search,
    Tiles,
    ImageTiles,
    QtySelection,
    Toggle
  }
} // end namespace

#endregion


#region Alvono.Base.Base.Enums.MenuConfigurationType


namespace Alvono.Base.Base.Enums
{

  /// <summary>
  /// MenuConfigurationType enumeration
  /// </summary>
  public enum MenuConfigurationTypeEnum
  {
    /// <summary>
    /// Both members are explicit, and none is 0. A default or never-assigned value therefore
    /// matches no name: Enum.IsDefined returns false for it and ToString prints "0".
    /// </summary>
    PerCompany = 2,
    PerDeviceGroup = 3,
  }
} // end namespace

#endregion


#region Alvono.Base.Base.Enums.NumericKeyPad


namespace Alvono.Base.Base.Enums
{

  /// <summary>
  /// NumericKeyPadInuptEnum enumeration
  /// </summary>
  public enum NumericKeyPadInuptEnum
  {
    /// <summary>
    /// Integer is 0, Decimal is 1 and Sale is 2, so an unset value of this type reads as Integer.
    /// </summary>
    Integer,
    Decimal,
    Sale,
  }

  /// <summary>
  /// NumericKeyPadModeEnum enumeration
  /// </summary>
  public enum NumericKeyPadModeEnum
  {
    /// <summary>
    /// Classic789 is 0 and Mobile123 is 1, so the default value of this type is Classic789.
    /// </summary>
    Classic789,
    Mobile123,
  }
} // end namespace

#endregion


#region Alvono.Base.Base.Enums.PosAccessCode


namespace Alvono.Base.Base.Enums
{

  /// <summary>
  /// PosAccessCode enumeration
  /// </summary>
  public enum PosAccessCodeEnum
  {
    /// <summary>
    /// Numbering is explicit and starts at 1, so 0 names no member. No member holds 20 to 23, so a
    /// cast from any of those numbers gives an undefined value.
    /// </summary>
    Settings = 1,
    SettingsEdit = 2,
    TimeClock = 3,
    Discount = 4,
    TicketDiscount = 5,
    OnHold = 6,
    Restore = 7,
    Refund = 8,
    Return = 9,
    OfflineTransaction = 10,
    InvoicePayment = 11,
    SearchItem = 12,
    Reprint = 13,
    PayCash = 14,
    PayCard = 15,
    PayFoodTickets = 16,
    BalanceDeposit = 17,
    BalanceCheck = 18,
    BalanceWithdrawal = 19,
    /// <summary>
    /// PayOnAccount (25) and PayOnInvoice (26) come before TimeClockBreak (24) in the text. Because
    /// all three are explicit, their order in the list changes nothing.
    /// </summary>
    PayOnAccount = 25,
    PayOnInvoice = 26,
    TimeClockBreak = 24,
    UseTimeBreaks = TimeClockBreak, // the name 007's TimeRegistrationViewModel gives it
    /// <summary>
    /// This value is set explicitly. Without the initializer it would take UseTimeBreaks' 24 plus
    /// one, which is 25, and silently alias PayOnAccount.
    /// </summary>
    SaleRemark = 27,
    KitchenPrint = 28,
    Proforma = 29,
    OpenDrawer = 30,
    Customer = 31,
    NewCustomer = 32,
    SplitSale = 33,
    Scan = 34,
    Orders = 35,
    LoyaltyCardPayment = 36,
    PackageDepositReturns = 37,
    /// <summary>
    /// This alias is 36, the same as LoyaltyCardPayment. A member appended after it without an
    /// initializer would get 37, which PackageDepositReturns already uses.
    /// </summary>
    UseClubCardInSales = LoyaltyCardPayment,
  }
} // end namespace

#endregion


#region Alvono.Base.Base.Enums.PosTicketOrderKitchenState


namespace Alvono.Base.Base.Enums
{

  /// <summary>
  /// PosTicketOrderKitchenState enumeration
  /// </summary>
  public enum PosTicketOrderKitchenState
  {
    /// <summary>
    /// These members are numbered implicitly: None is 0, Assigned 1, InProgress 2 and Closed 3. The
    /// count then carries on through the later members without a break.
    /// </summary>
    None,
    Assigned,
    InProgress,
    Closed,
    // the states a kitchen screen reports for an order line
    Received,
    /// <summary>
    /// Preparing is 5, the same value that Started takes below. A stored 5 cannot tell whether it
    /// was meant as Preparing or as Started.
    /// </summary>
    Preparing,
    /// <summary>
    /// Prepared is 6. A member appended after Started without an initializer would also become 6,
    /// because Started is 5.
    /// </summary>
    Prepared,
    /// <summary>
    /// These run from Waiting at 7 to All at 11. The type has no Flags attribute, so All is just
    /// the number 11, not a union of the other states.
    /// </summary>
    Waiting, Ready, PartialCompletion, Done, All,
    // the states the till gives a line: in the kitchen, sent to a kitchen screen
    Cooking = Received, Started = Preparing,
  }
} // end namespace

#endregion


#region Alvono.Base.Base.Enums.LantetecEnvironment


namespace Alvono.Base.Base.Enums
{

  /// <summary>
  /// LantetecEnvironment enumeration
  /// </summary>
  public enum LantetecEnvironments
  {
    /// <summary>
    /// Every value is explicit and none is 0, so a zeroed value matches no environment. The numbers
    /// have gaps, so loop over Enum.GetValues rather than a numeric range.
    /// </summary>
    Local = 1,
    AlvonoDev = 11,
    AlvonoAcc = 15,
    AlvonoProd = 19,
    /// <summary>
    /// The earlier members step by four (11, 15, 19), while these last four run consecutively from
    /// 31 to 34.
    /// </summary>
    LordatixDev = 31,
    LordatixTest = 32,
    LordatixAcc = 33,
    LordatixProd = 34,
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.BillingCycle


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// BillingCycle enumeration
  /// </summary>
  public enum BillingCycle
  {
    /// <summary>
    /// Monthly is 0, Quarterly 1 and Yearly 2, so an unset value reads as Monthly.
    /// </summary>
    Monthly,
    Quarterly,
    Yearly,
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.BillingType


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// BillingType enumeration
  /// </summary>
  public enum BillingType
  {
    /// <summary>
    /// FixedPrice is 0 and MarginPercentage is 1, so the default of this type is FixedPrice.
    /// </summary>
    FixedPrice,
    MarginPercentage,
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.Brand


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// Brand enumeration
  /// </summary>
  public enum BrandEnum
  {
    /// <summary>
    /// NotSet is 0, and the next five members take 1 to 5 in order.
    /// </summary>
    NotSet,
    Lantetec,
    Fenritix,
    Ticketing,
    Prokasa,
    MyKassa,
    // the brands (themes) of the POS app (Lantetec.Domain.Configuration.SolutionConfig)
    Lordatix,
    /// <summary>
    /// Counting on from 6 for the member above, this is 7, and the list continues up to 10 for the
    /// last member before None.
    /// </summary>
    Selvenix,
    ZalraRio,
    Altazo,
    Lanmerio,
    /// <summary>
    /// None aliases NotSet, so both are 0. ToString on a default value may return either name, and
    /// Enum.Parse of "None" gives 0.
    /// </summary>
    None = NotSet
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.CashcountEntry


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// CashcountEntry enumeration
  /// </summary>
  public enum CashcountEntryEnum
  {
    /// <summary>
    /// Simple is 0 and Detailed is 1.
    /// </summary>
    Simple,
    Detailed,
    /// <summary>
    /// NOTES is 1, the same value as Detailed.
    /// </summary>
    NOTES = Detailed,
    /// <summary>
    /// NumericFields is 0, so a default value of this type is both Simple and NumericFields.
    /// </summary>
    NumericFields = Simple
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.CashcountMode


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// CashcountMode enumeration
  /// </summary>
  public enum CashcountModeEnum
  {
    /// <summary>
    /// No is 0, PerUser 1 and PerShift 2, so an unset value reads as No.
    /// </summary>
    No,
    PerUser,
    PerShift,
    /// <summary>
    /// BalanceTotal is 2, the same as PerShift. OnlyCashierAccess, on the next line, is 1, the same
    /// as PerUser. The aliases are declared in the opposite order to their targets.
    /// </summary>
    BalanceTotal = PerShift,
    OnlyCashierAccess = PerUser
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.CashcountType


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// CashcountType enumeration
  /// </summary>
  public enum CashcountType
  {
    /// <summary>
    /// BalanceCheck is 0, BalanceSignOff 1 and BalanceSignOn 2, so in numeric order sign-off comes
    /// before sign-on.
    /// </summary>
    BalanceCheck,
    BalanceSignOff,
    BalanceSignOn,
    /// <summary>
    /// ShiftStart is 2, paired with BalanceSignOn, and ShiftEnd is 1, paired with BalanceSignOff.
    /// Sorting by value therefore puts ShiftEnd before ShiftStart, even though ShiftStart is
    /// declared first.
    /// </summary>
    ShiftStart = BalanceSignOn,
    ShiftEnd = BalanceSignOff
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.ConfigurationType


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// ConfigurationTypes enumeration
  /// </summary>
  public enum ConfigurationTypes
  {
    /// <summary>
    /// The values run explicitly from 1 to 7, with 0 unnamed, so a default value of this type
    /// matches no configuration.
    /// </summary>
    Exactonline = 1,
    Cocosoft = 2,
    FenritixBOS = 3,
    Datcol = 4,
    RIS = 5,
    Butlaroo = 6,
    Twinfield = 7,
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.DeviceDisplayMode


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// DeviceDisplayModeEnum enumeration
  /// </summary>
  public enum DeviceDisplayModeEnum
  {
    /// <summary>
    /// None is 0, Phone 1, Tablet 2, Responsive 3 and Pos 4.
    /// </summary>
    None,
    Phone,
    Tablet,
    Responsive,
    Pos
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.EftPaymentType


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// EftPaymentType enumeration
  /// </summary>
  public enum EftPaymentType
  {
    /// <summary>
    /// Sale is 1 and Reprint is 2, and no member is 0, so an unset value is undefined here.
    /// </summary>
    Sale = 1,
    Reprint = 2,
    /// <summary>
    /// Pay and Payment are both 1, so three names share Sale's value and ToString on 1 may print
    /// any of them.
    /// </summary>
    Pay = Sale,
    Payment = Sale
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.EftProviderType


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// EftProviderType enumeration
  /// </summary>
  public enum EftProviderType
  {
    /// <summary>
    /// Only the members' order sets their numbers: None is 0, and each following member counts up
    /// by one. Inserting a member anywhere shifts all later values.
    /// </summary>
    None,
    MPAS,
    MyPOS,
    Alvono,
    Vibbek,
    LantetecPayment,
    Payplaza,
    CCV,
    Sepay,
    Standalone,
    Adyen,
    Six,
    Generic,
    IngenicoIpp320,
    Worldline,
    IZettleMobile,
    /// <summary>
    /// As the seventeenth member counted from None at 0, this is 16.
    /// </summary>
    SixMobile,
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.EftReceiptMerchantCopyPrintMode


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// EftReceiptMerchantCopyPrintModeEnum enumeration
  /// </summary>
  public enum EftReceiptMerchantCopyPrintModeEnum
  {
    /// <summary>
    /// Always is first and so is 0. A zeroed or unset value therefore means Always rather than
    /// NoPrint, which is 4.
    /// </summary>
    Always,
    Ask,
    OnSignature,
    Info,
    NoPrint
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.EnforceEnterAmount


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// EnforceEnterAmountEnum enumeration
  /// </summary>
  public enum EnforceEnterAmountEnum
  {
    /// <summary>
    /// No is 0, Yes 1, CheckDifference 2 and CheckDifferencePerc 3.
    /// </summary>
    No,
    Yes,
    CheckDifference,
    CheckDifferencePerc,
    /// <summary>
    /// The four aliases each map to one base member: None to 0, AbsoluteDifference to 2,
    /// PercentageDifference to 3 and NeedsToBeFilled to 1.
    /// </summary>
    None = No,
    AbsoluteDifference = CheckDifference,
    PercentageDifference = CheckDifferencePerc,
    NeedsToBeFilled = Yes
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.FiscalizationType


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// FiscalizationType enumeration
  /// </summary>
  public enum FiscalizationType
  {
    /// <summary>
    /// None is 0, EKasa 1, Epson 2, Fiskaly 3 and SRV4POS 4.
    /// </summary>
    None,
    EKasa,
    Epson,
    Fiskaly,
    SRV4POS,
    /// <summary>
    /// ServerCall is 4. Together with the alias on the next line, three names share that value.
    /// </summary>
    ServerCall = SRV4POS,
    AlvonoSe = SRV4POS, // the Swedish control unit, as 007's AboutViewModel names it
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.ItemFormSchemaType


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// ItemFormSchemaType enumeration
  /// </summary>
  public enum ItemFormSchemaType
  {
    /// <summary>
    /// Numbering is explicit from 1, so 0 is unnamed.
    /// </summary>
    PerUnit = 1,
    PerProduct = 2,
    PerSale = 3,
    /// <summary>
    /// PerEa, PosTicket and Pos alias 1, 2 and 3 in turn.
    /// </summary>
    PerEa = PerUnit,
    PosTicket = PerProduct,
    Pos = PerSale,
    /// <summary>
    /// This is explicitly 4. Dropping the initializer would give the same value, because the member
    /// above, Pos, is 3.
    /// </summary>
    PosMeals = 4
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.KitchenPolicy


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// KitchenPolicyEnum enumeration
  /// </summary>
  public enum KitchenPolicyEnum
  {
    /// <summary>
    /// No is 0, All 1 and Balance 2.
    /// </summary>
    No,
    All,
    Balance,
    /// <summary>
    /// PrintPolicyBoth and PrintToAll both equal All, which is 1, while Balanced equals Balance,
    /// which is 2.
    /// </summary>
    PrintPolicyBoth = All,
    Balanced = Balance,
    PrintToAll = All
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.MultiSignOn


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// MultiSignOnEnum enumeration
  /// </summary>
  public enum MultiSignOnEnum
  {
    /// <summary>
    /// No is 0, Select 1 and Pin 2.
    /// </summary>
    No,
    Select,
    Pin,
    /// <summary>
    /// None and OnlyPrimaryUser are 0. Double is 2 and Full is 1, which is the reverse of their
    /// declared order.
    /// </summary>
    None = No,
    Double = Pin,
    Full = Select,
    OnlyPrimaryUser = No
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.Notification


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// NotificationType enumeration
  /// </summary>
  public enum NotificationType
  {
    /// <summary>
    /// Info is 0, Warning 1 and Error 2. The values rise in declared order, so a test such as "at
    /// least Warning" matches both Warning and Error.
    /// </summary>
    Info,
    Warning,
    Error,
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.OrderNumberPrinting


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// OrderNumberPrintingEnum enumeration
  /// </summary>
  public enum OrderNumberPrintingEnum
  {
    /// <summary>
    /// No is 0, Simple 1, Full 2 and OnlyForKitchenReceipt 3, so an unset value reads as No.
    /// </summary>
    No,
    Simple,
    Full,
    OnlyForKitchenReceipt
  }
} // end namespace

#endregion


#region Alvono.Base.Common.Enums.OrderSendMethod


namespace Alvono.Base.Common.Enums
{

  /// <summary>
  /// OrderSendMethod enumeration
  /// </summary>
  public enum OrderSendMethod
  {
    /// <summary>
    /// Email is 0, Pdf 1 and EDI 2, so the default of this type is Email.
    /// </summary>
    Email,
    Pdf,
    EDI,
  }
} // end namespace

#endregion
