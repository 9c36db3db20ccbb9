using System;

/// <summary>
/// Production categories; the lists of items in the comments below are only descriptive.
/// </summary>
public enum ProductionType
{
    /// <summary>
    /// Fulfill the Food, Fuel, Ammo, Oil, Whale Oil and Herb
    /// </summary>
    Resources,
    
    /// <summary>
    /// Fulfill Ship, Tool, N-Gon Form, and Interceptor and Bounty Boat, AK-ThunderSte
    /// </summary>
    ShipsCommodity,

    /// <summary>
    /// Fulfill the Essence, Mechainical Parts, Raw Synthetic, Eletrical Components, Wires, Synthetic, Circuitry, 
    /// </summary>
    ProductionCommodities,

    /// <summary>
    /// Fulfill the Wood Logs, Ores, Salvaged Metals, and Recipe Scroll
    /// </summary>
    Materials,

    /// <summary>
    /// Fulfil the Liter Essence, Filter, Green Essence, Plasma Source, Expanding Coil, ToolBox, Component Case I, Component Case II, Component Case III
    /// </summary>
    Components,

    /// <summary>
    /// Fulfill the Liquor, Liquor Essence, Enhanced lubricantTea, Treats Essential, Treats, Steel, Orichalcum Alloy, Reinforced Alloy, AeroScrap 
    /// </summary>
    Goods,

    /// <summary>
    /// Fulfill the Hull, Plating
    /// </summary>
    Airframes,
    
    /// <summary>
    /// Fulfill the Active Drive, Rudder, Sail A Type, Flag A Type, Mast A Type, Single Cannon, Weighted Anchor, Smoke-maker, Grapeshot Cannon, Bullhorn I, Sideways Sail A Type, Rear Cannon, Stone Trebuchet, Heavy cannon, Cannonballs, Ballista, Cannonballs, Chain Shot, Volley Arrows, Sideways Flag A Type, Cannon of True Silver, Crow's Nest, Counting House, Steel Mast A Type, Bullhorn IV, Reinforced Wall I, Enhanced Hull A, Reinforced Hull A, Grapple Claw, Flag B Type, Sail B Type, Mast B Type, Branched Cannon, Deck Cannon II, Stone Trebuchet, Giant Cannon, Cannonballs, Ballista, Cannonballs, Explosive Payload, Chain Shot, Volley Arrows, Tool Storage, Lightweight Stern, Double Cannon, Water Cannon, Snake Musket, Blackpowder Bullet, A Stowed Cannon, Ejectable Ballast System, Amber Beam Emitter, Cannon of True Silver, Otherworld Bullets, Banked Arrows, Salvaging Booster, Bullhorn VII, Reinforced Wall IV, Enhanced Hull B, Reinforced Hull B, Counter Grapple Claw, Cannon of True Silver, Writing Desk, Small Rudder, Batwing Sail, Whaler's Torpedo Today, Bow Gun I, Naval General Purpose, Mortar, Explosive Chainshot, Pierce Arrow, Smokescreen, Combo Cannon Cartridge, Anchor Figurehead I, Stern Gun I, Defensive Device, Automatic Shelter, Torpedo, Mega Anchor, Naval Mine, Spring Assist Boost, Enhanced Artillery, Modular Hull, Otherworldly Missiles, Giant Blackpowder Bullets, Simulacre Cannon Ball, Mana Bullets, Conjured Arrows, Pivotable, Permanent Window Sash Box, Petrified Bow Figurehead, Petrified Stern Figurehead, Gilded Anchor, Flag Protector, System Masters VII, Steel Counting House, Steel Writing Desk, Emergency Fortification, Dreadnought Rudder, Dreadnought Flag Type A, Dreadnought Flag Type B, Centence Flag Type A, Centence Flag Type B, Infinity Wing A Type, Infinity Wing B Type, Mortar II, Explosive Payload, Naval Mine II, Cannonball Body, Bolt, Sense Harmonizer, Chainshot Gun, Freecannonball Otherworld, Pegaseam Arrow, Simulacre Cannon Ball, Pivotable II, Resistive Casing, Cartridge Pouch L Type, Shell Chamber, Automatic Shelter, Freecannonball Otherworld, Assault Barrage, Fran's Splinter Gun, Plasma Cannon Otherworld, Otherwordly Torpedoes, Otherworld Mines, Mega Anchor, Artificer's Toolkit, Tactical Rudder L / R, Spring Assist Boost, Midona's Killing Gun, Chromatic Munition Recipe Catalog S, Cartridge Pouch L Type, Machine Gun Cartridge, Resistive Casing II, Copper Pirates' Booty, Spring Assist Boost II, Midona's Killing Gun, Modular Hull, Cocoon, Lightweight Box Stern, Otherworld Missiles, Plasma Sword, Old One Mass Ticket Otherworld, Old One Mass Ticket, Old One Gorge Ship mass ticket, AK-Thunderstel,
    /// </summary>
    ShipParts,



}
