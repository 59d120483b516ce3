/*
 * Runs an inn that earns money on each day it has both bread and juice in stock, with a trust
 * rating from 0 to 4 scaling the income. Stock is moved in from a ship container through
 * ProvideBread and ProvideJuice, each capped at 20 units stored. A day with either stock empty
 * earns nothing and lowers trust by one.
 */
using UnityEngine;

/// <summary>
/// Awesome inn! It's so good! 
/// Wow!
/// </summary>
public class InnTileStruct : IslandTileStruct {
    public new const string buildingType = INN_IDENTIFICATOR;
    public int breadStored;
    public int juiceStored;

    public int trustRating;

    public const int TRUST_RATING_MIN = 0;
    public const int TRUST_RATING_MAX = 4;
    public const int MAX_BREAD = 20;
    public const int MAX_JUICE = 20;

    // Cannot go below zero
    public const int BREAD_CONSUMPTION = 2;
    // Cannot go below zero
    public const int JUICE_CONSUMPTION = 1;

    public const int BREAD_PRICE = 25;
    public const int JUICE_PRICE = 75;

    public InnTileStruct() : base() {
    }

	/// <summary>
	/// Initializes a new instance of the <see cref="InnTileStruct"/> class.
	/// </summary>
    public InnTileStruct (string _buildingType, int _buildingLevel, int _islandId) : base (_buildingType, _buildingLevel, _islandId, 0) {
        breadStored = 0;
        juiceStored = 0;
        trustRating = 0;
    }

    public override void Load(System.IO.BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        breadStored = reader.ReadInt32();
        juiceStored = reader.ReadInt32();
        trustRating = reader.ReadInt32();
    }

    public override void Save(System.IO.BinaryWriter writer) {
        base.Save(writer);
        writer.Write(breadStored);
        writer.Write(juiceStored);
        writer.Write(trustRating);
    }

    public override void NewDay(int dayNum) {
        // Both stocks must be above zero. With 1 bread left the day still runs, uses it up and
        // pays in full.
        if (breadStored > 0 && juiceStored > 0) {
            breadStored-=BREAD_CONSUMPTION;
            juiceStored-=JUICE_CONSUMPTION;

            if (breadStored < 0) {
                breadStored = 0;
            }

            if (juiceStored < 0) {
                juiceStored = 0;
            }

            if (trustRating < TRUST_RATING_MAX) {
                trustRating++;
            }

            // Trust is raised before pricing, so income is round((0.25 + trust / 2) * 125). Trust
            // 1 gives 94, and trust 4 gives round(281.25) = 281.
            float multBonus = 0.25f + trustRating/2f;
            MakeMoney(
                Mathf.RoundToInt(multBonus * (JUICE_PRICE * JUICE_CONSUMPTION + BREAD_PRICE * BREAD_CONSUMPTION)), 
                true);
        } else {
            if (trustRating > TRUST_RATING_MIN) {
                trustRating--;
            }
        }
    }

    public int ProvideBread(ResourceContainer mainShipContainer) {
        int totalInventory = mainShipContainer.CountAmount("res_bread");
        if (totalInventory > 0) {
            // Only the free space is filled: 15 bread stored and 8 on the ship moves 5, while a
            // ship holding 3 moves all 3.
            int breadAllowed = MAX_BREAD - breadStored;
            if (totalInventory < breadAllowed) {
                breadAllowed = totalInventory;
            }
            // The store grows only when RemoveItem reports a positive result; otherwise 0 is
            // returned and nothing changes.
            if (mainShipContainer.RemoveItem("res_bread", breadAllowed, true) > 0) {
                breadStored += breadAllowed;
                return breadAllowed;
            }
        }
        return 0;
    }

    public int ProvideJuice(ResourceContainer mainShipContainer) {
        int totalInventory = mainShipContainer.CountAmount("res_apple_juice");
        if (totalInventory > 0) {
            // The same rule as for bread applies here, using MAX_JUICE and res_apple_juice.
            int juiceAllowed = MAX_JUICE - juiceStored;
            if (totalInventory < juiceAllowed) {
                juiceAllowed = totalInventory;
            }
            if (mainShipContainer.RemoveItem("res_apple_juice", juiceAllowed, true) > 0) {
                juiceStored += juiceAllowed;
                return juiceAllowed;
            }
        }
        return 0;
    }
}
