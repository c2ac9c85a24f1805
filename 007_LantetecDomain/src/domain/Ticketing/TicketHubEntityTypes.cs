/*
 * Entity types numbered 0, 1 and 3 to 9, so value 2 has no member.
 */
namespace Lantetec.Domain.Ticketing;

public enum TicketHubEntityTypes
{
    Device = 0,

    Pos = 1,
    
    FenritixOffice = 3,

    Website = 4,

    ResellerPortal = 5,

    ShopInShop = 6,

    ExternalAPI = 7,

    PartnersPortal = 8,
    
    LinkProvider = 9
}
