using UnityEngine;

// The orphanage's balance: the buildings that coins repair, and the totals of the meta map's bars.
// It sits on the "MetaBalance" object of the LevelSelector scene; the table itself is static so that
// the level-completed screen can ask for the lowest cost from a level.
public class MetaBalance : MonoBehaviour {
    public class Building {
        public string BuildingID;
        public int NbOfUpgrades;
        public int UpgradeCost;
        public int HappyReward;

        public Building(string buildingID, int nbOfUpgrades, int upgradeCost, int happyReward) {
            BuildingID = buildingID;
            NbOfUpgrades = nbOfUpgrades;
            UpgradeCost = upgradeCost;
            HappyReward = happyReward;
        }
    }

    // Coins: up to 3 per standard level (72 levels) and 6 per bonus level (18), 324 in all;
    // every repair together costs 294. The intro gives 3 coins: Dorm1's first repair.
    static readonly Building[] Buildings = {
        //           id                 upgrades  cost  happy
        new Building("Dorm1",           4,        3,    5),
        new Building("Dorm2",           4,        4,    5),
        new Building("Dorm3",           4,        5,    5),
        new Building("Dorm4",           4,        6,    5),
        new Building("Yard",            3,        5,    10),
        new Building("Kitchen",         3,        6,    10),
        new Building("Nursery",         3,        7,    10),
        new Building("School",          4,        8,    15),
        new Building("Church",          4,        8,    15),
        new Building("Auditorium",      4,        9,    15),
        new Building("YellowSchoolBus", 2,        10,   25),
        new Building("YukiHouse",       4,        12,   25),
    };

    // Every standard level (1 to 72) holds a bronze, a silver and a gold orphan
    const int NB_LEVELS = 72;
    const int ORPHANS_PER_LEVEL = 3;
    public const int TOTAL_PEOPLE = NB_LEVELS * ORPHANS_PER_LEVEL;

    // Happy points of every repair
    public static readonly int TOTAL_HAPPY_POINT = SumHappyRewards();

    public Building GetBuilding(string buildingId) {
        foreach (Building building in Buildings) {
            if (building.BuildingID == buildingId) {
                return building;
            }
        }
        return null;
    }

    // Lowest cost among the buildings that can still be repaired (int.MaxValue when all are done)
    public static int GetLowestCost() {
        int lowest = int.MaxValue;
        foreach (Building building in Buildings) {
            int repairs = PlayerPrefs.GetInt("Repairs_" + building.BuildingID, 0);
            if (repairs < building.NbOfUpgrades && building.UpgradeCost < lowest) {
                lowest = building.UpgradeCost;
            }
        }
        return lowest;
    }

    static int SumHappyRewards() {
        int total = 0;
        foreach (Building building in Buildings) {
            total += building.NbOfUpgrades * building.HappyReward;
        }
        return total;
    }
}
