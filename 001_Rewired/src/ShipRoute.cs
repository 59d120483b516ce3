/*
 * Describes a ship's route as an ordered list of stops, each with a target island and a PointType
 * action. Trade stops also carry a ResourceContainer, and wait stops a day number.
 * currentPointTarget indexes the next stop, and the route is done once it reaches the list's
 * length. Save writes each stop's type before its data, and the BinaryReader constructor reads
 * that type to choose the class that reads the rest, so the two must stay in step.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// this class will hold a string of islands the ship should follow, be it for caravan or in-game route plotting! 
/// </summary>

public class ShipRoute
{
    /// <summary>
    /// Base stop. lastDayChecked is not saved and starts at -1 whenever a point is built or loaded.
    /// </summary>
    public class RoutePoint
    {
        public int targetIslandId;
        public PointType pointType;
        public int lastDayChecked=-1;

        public RoutePoint(int _targetIslandId, PointType _pointType)
        {
            targetIslandId = _targetIslandId;
            pointType = _pointType;
        }

        /// <summary>
        /// ShipRoute's loader has already read the type, so only the island id is left to read
        /// here.
        /// </summary>
        public RoutePoint(BinaryReader reader, int saveVer,PointType _pointType)
        {
            pointType = _pointType;
            targetIslandId = reader.ReadInt32();
        }
        /// <summary>
        /// Writes the type then the island id. Subclasses append their own fields after these.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            writer.Write((short)pointType);
            writer.Write(targetIslandId);
        }
    }

    /// <summary>
    /// Stop that moves goods. The container follows the base fields in the saved data.
    /// </summary>
    public class TradeRoutePoint : RoutePoint
    {
        public ResourceContainer resourcesInvolved;

        public TradeRoutePoint(int _targetIslandId, PointType _pointType, ResourceContainer _resourcesInvolved) : base(_targetIslandId, _pointType)
        {
            resourcesInvolved = _resourcesInvolved;
        }

        public TradeRoutePoint(BinaryReader reader, int saveVer, PointType _pointType) : base(reader, saveVer, _pointType)
        {
            resourcesInvolved = new ResourceContainer(reader, saveVer);
        }
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            resourcesInvolved.Save(writer);

        }
    }
    /// <summary>
    /// Stop that waits. waitDay follows the base fields in the saved data.
    /// </summary>
    public class WaitPoint : RoutePoint
    {
        public int waitDay;

        public WaitPoint(int _targetIslandId, int _dayId) : base(_targetIslandId, PointType.WAIT)
        {
            waitDay = _dayId;

        }

        public WaitPoint(BinaryReader reader, int saveVer) : base(reader, saveVer, PointType.WAIT)
        {
            waitDay = reader.ReadInt32();
        }
        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            writer.Write(waitDay);
        }
    }

    /// <summary>
    /// Saved as a short, so the values must not be renumbered.
    /// </summary>
    public enum PointType : short
    {
        LOAD=0,
        UNLOAD=1,
        SELL=2,
        BUY=3,
        WAIT=4,
        UNLOAD_BREAD_AND_JUICE=5,
        BAZAAR_SELL=6,
        UNLOAD_WHEAT=7,
        TAKE_WATER=8,
        DELIVER_WATER=9,
        BUY_UP_TO=10,
        LOAD_WAIT_FOR_X = 11,
        SELL_DONT_WAIT=12,
        UNLOAD_SPECIFIC = 13,
        USE_RESOURCE = 14, SELL_RESOURCES = 15, ORDER_BOX = 16, TAKE_ITEM_FROM_STORAGE = 17, STORE_ITEM_FROM_CARGO = 18, STORE_ALL_CARGO_FROM_BEACH = 19,
        STORAGE_ORDER_BOX = 20, REST = 21, SELL_RESOURCES_FOR_GOLD = 22, HIDDEN_SHIPWRECK_FIND_HINT = 23, TEMPLE = 24, MESSAGEDROP = 25
    }

    public bool repeating;
    /// <summary>
    /// Index of the next stop. A value at or beyond routePoints.Count means the route is done.
    /// </summary>
    public int currentPointTarget;
    public List<RoutePoint> routePoints;

    public ShipRoute()
    {
        repeating=false;
        currentPointTarget = 0;
        routePoints=new List<RoutePoint>();
    }

    public bool IsDone()
    {
        return this.currentPointTarget >= this.routePoints.Count;
    }

    /// <summary>
    /// Reads the repeat flag, the current target, then the stop count, and then each stop, with its
    /// type first.
    /// </summary>
    public ShipRoute(BinaryReader reader, int saveVer)
    {
        repeating = reader.ReadBoolean();
        currentPointTarget = reader.ReadInt32();
        int amountOfStops = reader.ReadInt32();
        routePoints = new List<RoutePoint>();
        for (int k = 0; k < amountOfStops; k++)
        {
            PointType pt = (PointType)reader.ReadInt16();
            // The type decides the class: trade types carry a container, wait stops carry a day,
            // and the listed plain types read only an island id.
            switch (pt)
            {
                case PointType.LOAD:
                case PointType.SELL:
                case PointType.BUY:
                case PointType.BUY_UP_TO:
                case PointType.LOAD_WAIT_FOR_X:
                case PointType.SELL_DONT_WAIT:
                case PointType.UNLOAD_SPECIFIC:
                    routePoints.Add(new TradeRoutePoint(reader, saveVer,pt));
                    break;
                case PointType.UNLOAD:
                case PointType.UNLOAD_BREAD_AND_JUICE:
                case PointType.BAZAAR_SELL:
                case PointType.UNLOAD_WHEAT:
                case PointType.TAKE_WATER:
                case PointType.DELIVER_WATER:
                    routePoints.Add(new RoutePoint(reader, saveVer, pt));
                    break;
                case PointType.WAIT:
                    routePoints.Add(new WaitPoint(reader, saveVer));//this requires a different constructor
                    break;
            }
        }
    }

    /// <summary>
    /// Each stop writes its own type first, which the loading switch depends on.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(repeating);
        writer.Write(currentPointTarget);
        writer.Write(routePoints.Count);
        for (int k = 0; k < routePoints.Count; k++)
        {
            routePoints[k].Save(writer);
        }
    }




}
