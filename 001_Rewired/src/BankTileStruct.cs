/*
 * Holds a bank deposit that grows daily by a fifth of the interest rate's margin above 1 and is
 * kept within plus or minus MAX_INVESTMENT. The rate is drawn at random when the tile is built and
 * drawn again on day 0, with the captain's banking skill percentage added.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Bank tile struct.
/// </summary>
public class BankTileStruct : IslandTileStruct {
    public new const string buildingType = BANK_IDENTIFICATOR;
    public double investment;
    public int creditScore;
    public float interestRate;

	// Range: 1% to 5%
	public const float MIN_RATE = 1.01f;
	public const float MAX_RATE = 1.05f;

    public const int MAX_INVESTMENT = 2000000000;
    public const float BANKRUPCY_BEGINNING_VALUE = -0.00001f;

    public BankTileStruct() : base() { 

    }

    public BankTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base (_buildingType, _buildingLevel, _islandId, 0) {
        RefreshRate();
    }

    public override void Load(BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        investment = reader.ReadDouble();
        creditScore = reader.ReadInt32();
        interestRate = reader.ReadSingle();
        // Only the upper bound is enforced when loading.
        if (investment > MAX_INVESTMENT) {
            investment = MAX_INVESTMENT;
        }
    }

    public override void Save(BinaryWriter writer) {
        base.Save(writer);
        writer.Write(investment);
        writer.Write(creditScore);
        writer.Write(interestRate);
    }

    public override void NewDay(int dayNum) {
        if (investment > 0) {
            // Only positive balances grow, and a negative balance stays as it is. A rate of 1.05
            // multiplies the balance by 1 + 0.05 / 5 = 1.01.
            investment *= 1+(interestRate - 1)/5;
        }

        if (investment > MAX_INVESTMENT) {
            investment = MAX_INVESTMENT;
        }

        if (investment < -MAX_INVESTMENT) {
            investment = -MAX_INVESTMENT;
        }

        if (dayNum == 0) {
            RefreshRate(Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.BANKING_SKILL_ID].getPercentageBasedOnLevelEffects());
        }
    }

    void RefreshRate(float extra=0) {
        // The float overload of Random.Range gives a value between MIN_RATE and MAX_RATE, and an
        // extra of 0.02 shifts that range to 1.03 to 1.07.
        interestRate = UnityEngine.Random.Range(MIN_RATE, MAX_RATE) + extra;
    }

}
