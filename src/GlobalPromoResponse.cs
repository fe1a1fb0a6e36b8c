using System;

/// <summary>
/// The server promo of one content mode, as GlobalPromoService reads it from the backend reply:
/// which promo data it names (promoId), its title and its UTC start and end.
/// </summary>
public class GlobalPromoResponse
{
    public int promoId { get; set; }

    public string title { get; set; }

    public DateTime dateStart { get; set; }

    public DateTime dateEnd { get; set; }
}
