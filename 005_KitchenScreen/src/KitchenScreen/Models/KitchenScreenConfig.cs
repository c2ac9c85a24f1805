using System;
using Alvono.Base;
using Lantetec.Domain.Data;
using Newtonsoft.Json;

namespace KitchenScreen.Models
{
    /// <summary>The kitchen screen's settings: its activation, the server it talks to, the logged user and the tile layout.</summary>
    public class KitchenScreenConfig
    {
        public bool IsActivated { get; set; }
        public string ApiToken { get; set; }
        public int DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string ServerUrl { get; set; }
        public bool UseCloud { get; set; }
        public long LastImportKey { get; set; }
        public DateTime? LastSyncDate { get; set; }
        public int? ProxyDeviceId { get; set; }
        public string ProxyDeviceIp { get; set; }
        public int? DefaultUserId { get; set; }
        public int? KitchenGroupId { get; set; }
        public User LoggedUser { get; set; }
        public string CurrentScreen { get; set; }
        public int Rows { get; set; }
        public int ItemsInRow { get; set; }
        public string Language { get; set; }
    }

    /// <summary>What the back office keeps for a kitchen screen in its device record.</summary>
    public class KitchenScreenApplicationConfiguration
    {
        public int? ProxyDeviceId { get; set; }
        public int? DefaultUserId { get; set; }
        public int? KitchenGroupId { get; set; }
    }

    /// <summary>An order kept in the local cache, as the JSON of its dto.</summary>
    public class KitchenOrderDb
    {
        public Guid Id { get; set; }
        public string OrderDto { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public QuabeZo.Shared.Models.Orders.KitchenOrderDto Dto => OrderDto == null ? null : JsonConvert.DeserializeObject<QuabeZo.Shared.Models.Orders.KitchenOrderDto>(OrderDto);
        public bool NeedSync { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
    }

    public class PageItem : BindableBase
    {
        private bool _isSelected;
        public string Page { get; set; }
        public bool IsSelected { get => _isSelected; set { _isSelected = value; RaisePropertyChanged(); } }
    }
}
