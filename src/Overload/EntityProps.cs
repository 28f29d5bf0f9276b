/*
 * Serializable property records for level entities, plus a string-backed GUID type used to link
 * entities to each other. Each EntityProps subclass reports its kind through GetPropsType.
 * Subclasses carry their kind's settings as public fields, most of them mirrored by properties
 * with different names. Script and trigger records hold fixed arrays of five links, each starting
 * as EntityGuid.Empty until assigned.
 */
using System;
using UnityEngine;

namespace Overload
{
    /// ------------------------------------------------
    /// Entity ID guid
    /// ------------------------------------------------
    [Serializable]
    public struct EntityGuid
    {
        /// <summary>
        /// The GUID is stored as text. The == and != operators compare that text exactly, so the
        /// same GUID written in different letter case or format counts as unequal.
        /// </summary>
        public string m_guid;

        public EntityGuid(string id)
        {
            m_guid = id;
        }

        /// <summary>
        /// Guid.ToString with no format gives 32 lowercase hex digits in hyphen-separated groups.
        /// </summary>
        public EntityGuid(Guid id)
        {
            m_guid = id.ToString();
        }

        /// <summary>
        /// Builds a new value on every read. Comparing against it with == checks the stored text.
        /// </summary>
        public static EntityGuid Empty
        {
            get
            {
                // A struct built with new EntityGuid() has a null m_guid, so a default value is
                // not equal to Empty until its text is set.
                EntityGuid new_id = new EntityGuid();
                new_id.m_guid = "00000000-0000-0000-0000-000000000000";
                return new_id;
            }
        }

        public override string ToString()
        {
            return m_guid;
        }

        /// <summary>
        /// The implicit conversion parses the text with the Guid constructor, which throws for null
        /// or badly formed text, such as a default-constructed value.
        /// </summary>
        public static implicit operator Guid(EntityGuid eguid)
        {
            return new Guid(eguid.m_guid);
        }

        public static bool operator !=(EntityGuid lhs, EntityGuid rhs)
        {
            return (lhs.m_guid != rhs.m_guid);
        }

        public static bool operator ==(EntityGuid lhs, EntityGuid rhs)
        {
            return (lhs.m_guid == rhs.m_guid);
        }
    }

    // ------------------------------------------------
    [Serializable]
    public abstract class EntityProps
    {
        /// <summary>
        /// Lets code tell a record's kind without type checks. Each subclass shown returns its own
        /// fixed EntityPropsType value.
        /// </summary>
        public abstract EntityPropsType GetPropsType();
    }

    [Serializable]
    public class EntityPropsRobot : EntityProps
    {
        /// <summary>
        /// These properties are plain pass-throughs to the public fields below, so setting either
        /// one changes the same value.
        /// </summary>
        public int AIOverride
        {
            get { return ai_override; }
            set { ai_override = value; }
        }

        public DropTypes DropType
        {
            get { return drop_type; }
            set { drop_type = value; }
        }

        public int DropCount
        {
            get { return drop_count; }
            set { drop_count = value; }
        }

        public float DropProbability
        {
            get { return drop_probability; }
            set { drop_probability = value; }
        }

        public bool Station
        {
            get { return station; }
            set { station = value; }
        }

        public bool Ambush
        {
            get { return ambush; }
            set { ambush = value; }
        }

        public bool Wander
        {
            get { return wander; }
            set { wander = value; }
        }

        public bool Headlight
        {
            get { return headlight; }
            set { headlight = value; }
        }

        public int ai_override;
        public bool station;
        public bool ambush;
        public bool wander;
        public bool headlight;
        public DropTypes drop_type;
        public int drop_count;
        public float drop_probability;

        public override EntityPropsType GetPropsType()
        {
            return EntityPropsType.Robot;
        }
    }

    [Serializable]
    public class EntityPropsDoor : EntityProps
    {
        public DoorLock Lock
        {
            get { return door_lock; }
            set { door_lock = value; }
        }

        /// <summary>
        /// RobotAcc reads and writes robot_access, and Lock reads and writes door_lock.
        /// </summary>
        public bool RobotAcc
        {
            get { return robot_access; }
            set { robot_access = value; }
        }

        public DoorLock door_lock;
        public bool robot_access;

        public override EntityPropsType GetPropsType()
        {
            return EntityPropsType.Door;
        }
    }

    [Serializable]
    public class EntityPropsItem : EntityProps
    {
        /// <summary>
        /// Item, prop and special records carry no settings beyond their kind.
        /// </summary>
        public override EntityPropsType GetPropsType()
        {
            return EntityPropsType.Item;
        }
    }

    [Serializable]
    public class EntityPropsProp : EntityProps
    {
        public override EntityPropsType GetPropsType()
        {
            return EntityPropsType.Prop;
        }
    }

    [Serializable]
    public class EntityPropsScript : EntityProps
    {
        /// <summary>
        /// Fixed link count. The array below is created with this size and the constructor fills
        /// every slot.
        /// </summary>
        public const int MAX_LINKS = 5;

        public float Delay
        {
            get { return delay; }
            set { delay = value; }
        }

        public float delay;
        /// <summary>
        /// Created at construction time. The constructor replaces each default slot, which would
        /// have null text, with EntityGuid.Empty.
        /// </summary>
        public EntityGuid[] entity_link = new EntityGuid[MAX_LINKS];

        public EntityPropsScript()
        {
            for (int link_num = 0; link_num < MAX_LINKS; link_num++)
            {
                entity_link[link_num] = EntityGuid.Empty;
            }
        }

        public override EntityPropsType GetPropsType()
        {
            return EntityPropsType.Script;
        }
    }

    [Serializable]
    public class EntityPropsTrigger : EntityProps
    {
        public const int MAX_LINKS = 5;

        public bool OneTime
        {
            get { return one_time; }
            set { one_time = value; }
        }

        public float RptDelay
        {
            get { return repeat_delay; }
            set { repeat_delay = value; }
        }

        public bool Weapons
        {
            get { return player_weapons; }
            set { player_weapons = value; }
        }

        /// <summary>
        /// Defaults: the trigger fires once, has a one-second repeat delay and starts with zero
        /// size.
        /// </summary>
        public bool one_time = true;
        public bool player_weapons;
        public float repeat_delay = 1.0f;
        public Vector3 size = Vector3.zero;
        /// <summary>
        /// Same fixed five-link layout as the script record, filled with EntityGuid.Empty in the
        /// constructor.
        /// </summary>
        public EntityGuid[] entity_link = new EntityGuid[MAX_LINKS];

        public EntityPropsTrigger()
        {
            for (int link_num = 0; link_num < MAX_LINKS; link_num++)
            {
                entity_link[link_num] = EntityGuid.Empty;
            }
        }

        public override EntityPropsType GetPropsType()
        {
            return EntityPropsType.Trigger;
        }
    }

    [Serializable]
    public class EntityPropsLight : EntityProps
    {
        public float SpotAngle
        {
            get { return angle; }
            set { angle = value; }
        }

        public float Range
        {
            get { return range; }
            set { range = value; }
        }

        public float Intensity
        {
            get { return intensity; }
            set { intensity = value; }
        }

        /// <summary>
        /// Hue, Sat and Bright map to the c_ fields and also call UpdateColor when set. SpotAngle,
        /// Range and Intensity map to angle, range and intensity.
        /// </summary>
        public float Hue
        {
            get { return c_hue; }
            set { c_hue = value; UpdateColor(); }
        }

        public float Sat
        {
            get { return c_sat; }
            set { c_sat = value; UpdateColor(); }
        }

        public float Bright
        {
            get { return c_bri; }
            set { c_bri = value; UpdateColor(); }
        }

        public float c_hue;
        public float c_sat;
        /// <summary>
        /// Defaults: angle 45, range 15, intensity 3, shadows on and brightness 1. Hue and
        /// saturation start at zero.
        /// </summary>
        public float angle = 45.0f;
        public float range = 15.0f;
        public float intensity = 3.0f;
        public bool shadows = true;
        public float c_bri = 1.0f;

        public override EntityPropsType GetPropsType()
        {
            return EntityPropsType.Light;
        }

        public void UpdateColor()
        {
        }
    }

    [Serializable]
    public class EntityPropsSpecial : EntityProps
    {
        public override EntityPropsType GetPropsType()
        {
            return EntityPropsType.Special;
        }
    }
}
