/// <summary>
/// Ship generator.
/// Generates ships based on the ship type given to it.
/// </summary>
public static class ShipGenerator {
    /// <summary>
    /// Generate a ship based on ship type
    /// </summary>
    /// <returns>The ship.</returns>
    /// <param name="shipType">Ship type.</param>
    public static ShipData GenerateShip(ShipData.SHIP_TYPE shipType) {
        // Every stat starts at zero, so a ship type without a case below gets zero moves, storage
        // and fuel. It keeps only the default cooldown and its level scaler.
        int moves = 0;
        int hires = 0;
        int upgrades = 0;
        int itemStorage = 0;
        int itemSlots = 0;
        float fuelExpense = 0;
        float maxFuel = 0;
        int pilotSlots = 0;
        int nativeFuelTilesLimit = 0;
        // The cooldown defaults to 30 and changes only in the cases that set it: STARTER 45, TINY
        // 40, YELLOWZONE 70, REDZONE 40, and LIGHTBLUEZONE and TURTLE 20.
        float customMinAvgFuelTileCooldown = 30f;
        short levelScaler = 1;

        // The scaler comes from the enum's numeric value: -1 gives 3 + -1 = 2, and 2 gives 1 + 2 =
        // 3. It is used only in the fuel tile limit below.
        if ((short)shipType < 0) {
            levelScaler = (short)(3 + (short)shipType);
        } else {
            levelScaler = (short)(1 + (short)shipType);
        }


        switch (shipType) {
            case ShipData.SHIP_TYPE.STARTER:
                moves = 4;
                // Only the starter ship sets hires; every other type passes 0.
                hires = 1;
                upgrades = 2;
                itemStorage = 4;
                customMinAvgFuelTileCooldown = 45f;
                nativeFuelTilesLimit = 100;
                fuelExpense = 0.22f;
                maxFuel = 3;
                pilotSlots = 1;
                break;
            case ShipData.SHIP_TYPE.TINY:
				customMinAvgFuelTileCooldown = 40f;
                moves = 6;
                upgrades = 3;
                itemStorage = 6;
                fuelExpense = 0.5f;
                maxFuel = 8;
                nativeFuelTilesLimit = 300;
                pilotSlots = 2;
                break;
            case ShipData.SHIP_TYPE.VERY_SMOL:
                moves = 8;
                upgrades = 5;
                itemStorage = 10;
                fuelExpense = 0.75f;
                maxFuel = 15;
                nativeFuelTilesLimit = 600;
                pilotSlots = 3;
                break;

            case ShipData.SHIP_TYPE.SMOL:
                moves = 12;
                upgrades = 4;
                itemStorage = 14;
                fuelExpense = 1f;
                maxFuel = 25;
                pilotSlots = 4;
                nativeFuelTilesLimit = 1200;
                break;

            case ShipData.SHIP_TYPE.MEDIUM:
                moves = 16;
                fuelExpense = 1.25f;
                maxFuel = 50;
                upgrades = 5;
                itemStorage = 25;
                nativeFuelTilesLimit = 2400;
                pilotSlots = 5;
                break;

            case ShipData.SHIP_TYPE.LARGE:
                moves = 20;
                fuelExpense = 1.4f;
                maxFuel = 112;
                upgrades = 20;
                itemStorage = 40;
                nativeFuelTilesLimit = 4800;
                pilotSlots = 6;
                break;

            case ShipData.SHIP_TYPE.YUGE:
                moves = 24;
                fuelExpense = 1.5f;
                maxFuel = 250;
                upgrades = 35;
                itemStorage = 70;
                nativeFuelTilesLimit = 9000;
                pilotSlots = 7;
                break;
            // The zone ships sit apart from the size ladder. YELLOWZONE has 10 moves but 500 fuel,
            // and REDZONE has 1000 fuel with a smaller base tile limit than YELLOWZONE.
            case ShipData.SHIP_TYPE.YELLOWZONE:
                moves = 10;
                fuelExpense = 1.25f;
                maxFuel = 500;
                upgrades = 12;
                itemStorage = 24;
                nativeFuelTilesLimit = 7500;
                pilotSlots = 7;
                customMinAvgFuelTileCooldown = 70f;
                break;
            case ShipData.SHIP_TYPE.REDZONE:
                moves = 12;
                fuelExpense = 1f;
                maxFuel = 1000;
                upgrades = 16;
                itemStorage = 32;
                customMinAvgFuelTileCooldown = 40f;
                nativeFuelTilesLimit = 3500;
                pilotSlots = 5;
                break;
            case ShipData.SHIP_TYPE.LIGHTBLUEZONE:
                moves = 30;
                customMinAvgFuelTileCooldown = 20f;
                fuelExpense = 1.5f;
                maxFuel = 350;
                upgrades = 50;
                itemStorage = 100;
                nativeFuelTilesLimit = 10000;
                pilotSlots = 5;
                break;

            case ShipData.SHIP_TYPE.TURTLE:
                moves = 20;
                customMinAvgFuelTileCooldown = 20f;
                fuelExpense = 1f;
                maxFuel = 800;
                upgrades = 20;
                itemStorage = 40;
                nativeFuelTilesLimit = 30;
                pilotSlots = 6;
                break;
        }



        // Item slots add three per move to storage: STARTER gets 4 * 3 + 4 = 16, and YUGE gets 24
        // * 3 + 70 = 142.
        itemSlots = moves * 3 + itemStorage;
        // The base limit from the switch grows by maxFuel plus ten per move, times the scaler.
        // STARTER adds 3 + 40 = 43 per scaler step to its 100, and TURTLE adds 800 + 200 per step
        // to its 30. The int cast drops any fraction of maxFuel.
        nativeFuelTilesLimit += ((int)maxFuel + moves * 10) * levelScaler;

        // The arguments are positional, so their order must match the ShipData constructor,
        // including the literal 0 between item slots and max fuel.
        return new ShipData(shipType, moves, hires, upgrades, itemStorage, itemSlots, 0, maxFuel, fuelExpense, pilotSlots, nativeFuelTilesLimit, customMinAvgFuelTileCooldown);
    }
}
