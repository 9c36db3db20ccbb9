/*
 * Holds a player's ship entries and ship details; the constructor creates both lists empty.
 */
using System.Collections.Generic;

namespace PlayerData
{
    public class PlayerShipsData
    {
        public List<ShipData> Ships;
        public List<ShipDetailData> ShipDetails;

        public PlayerShipsData()
        {
            Ships = new List<ShipData>();
            ShipDetails = new List<ShipDetailData>();
        }
    }
}
