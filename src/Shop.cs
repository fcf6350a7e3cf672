namespace Shooter
{
    /// <summary>
    /// The upgrades sold at the mothership, each on its number key, paid with the player's metal.
    /// </summary>
    public static class Shop
    {
        public static readonly string[] NAMES = { "Hull: max health +2", "Tractor beam: capacity +1", "Main gun: fire rate +33%" };
        public static readonly int[] PRICES = { 50, 40, 60 };

        /// <summary>
        /// Sells upgrade number item (0 to 2); refused, with nothing changed, when the metal is short.
        /// </summary>
        public static bool Buy(Player player, int item)
        {
            if (player.Metal < PRICES[item])
            {
                return false;
            }
            player.Metal -= PRICES[item];
            switch (item)
            {
                case 0:
                    player.MaxHealth += 2;
                    break;
                case 1:
                    player.TractorBeamCapacity += 1;
                    break;
                default:
                    player.Weapon.FireInterval *= 0.75f;
                    break;
            }
            return true;
        }
    }
}
