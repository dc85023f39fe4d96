namespace Assets.Scripts.Models
{
    /// <summary>
    /// Costumes of the wardrobe. Stored as one byte in clientconstants and in the saved costume
    /// ids; the member name is also the localisation key. NORMAL (0) is the default and always
    /// owned. COMINGSOON is the placeholder item, WardrobeStandard an item that is always usable;
    /// neither has a skin of its own.
    /// </summary>
    public enum CostumeTypes
    {
        NORMAL = 0,
        BIKER = 1,
        COMMANDER = 2,
        COWBOY = 3,
        DIVER = 4,
        ELVIS = 5,
        GANGSTA = 6,
        GENTLEMAN = 7,
        INDIAN = 8,
        KARATE = 9,
        KING = 10,
        LEDERHOSEN = 11,
        MEXICAN = 12,
        NAPOLEON = 13,
        PIRATE = 14,
        SANTA = 15,
        SPARTA = 16,
        SOLDIER = 17,
        VIKING = 18,
        WOODMAN = 19,
        WRESTLER = 20,
        ASTRONAUT = 21,
        FIREFIGHTER = 22,
        MAID = 23,
        NURSE = 24,
        PHARAOH = 25,
        SAMURAI = 26,
        TENNIS = 27,
        ZORO = 28,
        AZTEC = 29,
        COMINGSOON = 30,
        WardrobeStandard = 31
    }
}
