/*
 * Turns the placeholder avatars of a converted level into real entity instances. It runs once from
 * Awake and finds the "_container_placed_entities" object beside it, under the same parent. It
 * then makes sure a container exists for each category name and instantiates each active avatar's
 * prefab at the avatar's pose. Each instance is registered under its GUID, and instances that go
 * into a category container are queued. A second pass applies each queued instance's properties,
 * resolving GUID links against the full map. Last, every avatar is destroyed immediately.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Overload;

// consolidated version of entity initialization driven off the converted level prefabs
// it supports both segment and non-segment level objects

public class LevelObjectInitializer : MonoBehaviour
{

    // must match the ordering of the DropType enum in overload_enums.cs
    Dictionary<DropTypes, string> ItemPrefabs = new Dictionary<DropTypes, string>
    {
        {DropTypes.KeyGeneric,"entity_item_key_generic"},
        {DropTypes.ShieldBoost,"entity_item_powerup_shield"},
        {DropTypes.WeaponDriller,"entity_item_weapon_driller"}
    };

    /// <summary>
    /// The avatar's m_category_index indexes this array, and the chosen name selects the case in
    /// ApplyEntityProperties.
    /// </summary>
    public string[] m_entity_category_names;
    /// <summary>
    /// Set before validation, so a run that fails is not retried by later calls.
    /// </summary>
    private bool m_entities_resolved;
    void Awake()
    {
        InitializePlacedEntities();
    }

    public void InitializePlacedEntities()
    {
        if (m_entities_resolved)
        {
            return;
        }
        m_entities_resolved = true;
        if (m_entity_category_names == null || m_entity_category_names.Length == 0)
        {
            Debug.LogError("Please re-convert your level");
            return;
        }

        GameObject Instances = null;

        // find the base container for the instances
        // it is a sibling of this container
        {
            // The placed-entity container is a sibling, so it is looked up through this object's
            // parent.
            Transform tr_parent_container = transform.parent;
            if (!tr_parent_container)
            {
                Debug.LogError("LevelObject expects to have a parent level instance container object");
                return;
            }
            Instances = tr_parent_container.gameObject.GetChildByName("_container_placed_entities");
            if (!Instances)
            {
                Debug.LogError("LevelObject couldn't find sibling placed entity container");
                return;
            }
        }

        // The true argument also collects inactive avatars; they are not instantiated, but the
        // final loop destroys them too.
        LevelObjectInitializerAvatar[] Avatars = Instances.GetComponentsInChildren<LevelObjectInitializerAvatar>(true);
        // a) an instance must be separately instantiated
        // b) an instance then _may_ be parented to a container based on its category
        // c) an instance then needs to be initialized with any yet-unresolved 
        //    inter-instance linking depedendencies, which would require both:
        //     i) referencing into other containers
        //     ii) a guid-to-item dictionary, as native unity lists aren't expressive enough



        // resolve and cache containers
        GameObject[] CategoryContainers = new GameObject[m_entity_category_names.Length];
        {
            // Reuses an existing child with the category name or creates an empty one, so every
            // index below the array length gets a container.
            for (int i_category = 0, i_category_Count = m_entity_category_names.Length; i_category < i_category_Count; ++i_category)
            {
                string category_name = m_entity_category_names[i_category];
                GameObject category_instances = Instances.GetChildByName(category_name);
                if (!category_instances)
                {
                    category_instances = new GameObject(category_name);
                    category_instances.transform.parent = Instances.transform;
                }
                CategoryContainers[i_category] = category_instances;
            }
        }

        // create instances
        Dictionary<string, GameObject> MapGuidToContainedInstances = new Dictionary<string, GameObject>();
        // Only instances parented to a category container get the property pass; fallback
        // instances are registered by GUID but left with prefab defaults.
        List<KeyValuePair<GameObject, LevelObjectInitializerAvatar>> MapCreatorContainedInstances = new List<KeyValuePair<GameObject, LevelObjectInitializerAvatar>>();

        // Each active avatar with a prefab yields one instance; the GUID map uses Dictionary.Add,
        // which throws on a repeated GUID.
        for (int i = 0, i_Count = Avatars.Length; i < i_Count; ++i)
        {
            LevelObjectInitializerAvatar avatar = Avatars[i];
            // Avatars switched off in the level are skipped, which is how disabled entities stay
            // out of the game.
            if (!avatar.gameObject.activeSelf)
            {
                continue;
            }
            if (!avatar.c_prefab_reference)
            {
                Debug.LogError(String.Format("Placed entity is missing its prefab, unable to instantiate {0}", avatar.m_name));
                continue;
            }
            // The instance takes the avatar's world position and rotation, and its name is copied
            // over just after.
            GameObject instance = Instantiate(avatar.c_prefab_reference, avatar.transform.position, avatar.transform.rotation) as GameObject;
            if (!instance)
            {
                Debug.LogError(String.Format("Failed to instantiate placed entity: {0}", avatar.c_prefab_reference.name));
                continue;
            }
            instance.name = avatar.m_name;

            // attach to category container
            if (avatar.m_category_index < CategoryContainers.Length && CategoryContainers[avatar.m_category_index])
            {
                instance.transform.parent = CategoryContainers[avatar.m_category_index].transform;
                MapCreatorContainedInstances.Add(new KeyValuePair<GameObject, LevelObjectInitializerAvatar>(instance, avatar));
            }
            // container creation should have already ensured that all index into the array
            // use the default instance container as a fallback
            else
            {
                // Reached when the category index is at or beyond the container count.
                instance.transform.parent = Instances.transform;
            }

            // register the instance under the map
            MapGuidToContainedInstances.Add(avatar.m_guid.m_guid, instance);
        }

        // initialize properties
        foreach (KeyValuePair<GameObject, LevelObjectInitializerAvatar> map_item in MapCreatorContainedInstances)
        {
            // This runs only after every instance exists, so links may point to entities that
            // appear later in the avatar list.
            GameObject instance = map_item.Key;
            LevelObjectInitializerAvatar item = map_item.Value;

            EntityProps props = null;
            // Copies the properties that match the avatar's declared props type; a type with no
            // case leaves props null.
            switch (item.m_entity_props_type)
            {
                case EntityPropsType.Robot:
                    props = item.m_entity_props_robot;
                    break;
                case EntityPropsType.Door:
                    props = item.m_entity_props_door;
                    break;
                case EntityPropsType.Item:
                    props = item.m_entity_props_item;
                    break;
                case EntityPropsType.Prop:
                    props = item.m_entity_props_prop;
                    break;
                case EntityPropsType.Script:
                    props = item.m_entity_props_script;
                    break;
                case EntityPropsType.Trigger:
                    props = item.m_entity_props_trigger;
                    break;
                case EntityPropsType.Light:
                    props = item.m_entity_props_light;
                    break;
                case EntityPropsType.Special:
                    props = item.m_entity_props_special;
                    break;
            }
            // The category name, not the props type, decides which cast ApplyEntityProperties
            // makes, so the two must agree for each avatar.
            ApplyEntityProperties(instance, m_entity_category_names[item.m_category_index], props, MapGuidToContainedInstances);
        }

        foreach (LevelObjectInitializerAvatar item in Avatars)
        {
            // DestroyImmediate removes the placeholders at once rather than at the end of the
            // frame.
            UnityEngine.Object.DestroyImmediate(item.gameObject, false);
        }
    }

    static Dictionary<string, int> ef = new Dictionary<string, int>();
    /// <summary>
    /// Copies the stored properties onto the component that the category expects, searching the
    /// instance and its children; if that component is absent, nothing is applied.
    /// </summary>
    void ApplyEntityProperties(GameObject entity_instance, string entity_category, EntityProps properties, Dictionary<string, GameObject> map_guid_to_gameobject)
    {
        // Appends the instance for each non-empty GUID to dst_links; e.g. links [A, Empty, X] with
        // only A mapped add A's object, skip Empty and log X.
        System.Action<IEnumerable<EntityGuid>, List<GameObject>> resolveLinks = (src_links, dst_links) =>
        {
            foreach (EntityGuid guid in src_links)
            {
                if (guid == EntityGuid.Empty)
                {
                    continue;
                }
                GameObject target;
                if (!map_guid_to_gameobject.TryGetValue(guid.m_guid, out target))
                {
                    Debug.LogError(String.Format("Unable to resolve GUID: {0}", guid.m_guid));
                    continue;
                }
                dst_links.Add(target);
            }
        };
        // Category names with no case fall through and do nothing.
        switch (entity_category)
        {
            case "DOOR":
                {
                    DoorBase door_base = entity_instance.GetComponentInChildren<DoorBase>();
                    if (door_base != null)
                    {
                        // The cast assumes DOOR avatars carry door properties.
                        EntityPropsDoor door_in = (EntityPropsDoor)properties;
                        door_base.m_lock_type = door_in.door_lock;
                    }
                }
                break;

            case "ENEMY":
                {
                    Robot robot = entity_instance.GetComponentInChildren<Robot>();
                    if (robot != null)
                    {
                        EntityPropsRobot props_in = (EntityPropsRobot)properties;
                        robot.AI_robot_station = props_in.station;
                        robot.AI_robot_ambush = props_in.ambush;
                        robot.m_headlight_on = props_in.headlight;
                        // Drop settings are only written when a drop type is set, so None keeps
                        // the robot prefab's own values.
                        if (props_in.drop_type != DropTypes.None)
                        {
                            // The drop type must be a key in ItemPrefabs; the mapped name is
                            // loaded from a Resources folder.
                            robot.drop_type = Resources.Load(ItemPrefabs[props_in.drop_type]) as GameObject;
                            if (robot.drop_type == null)
                            {
                                Debug.LogError("Cannot find prefab resource for drop type " + props_in.drop_type);
                            }
                            // Count and probability are set even when loading the prefab failed.
                            robot.drop_count = props_in.drop_count;
                            robot.drop_probability = props_in.drop_probability;
                        }
                    }
                }
                break;

            case "ITEM":
                {
                    Item item = entity_instance.GetComponentInChildren<Item>();
                    if (item != null)
                    {
                        EntityPropsItem props_in = (EntityPropsItem)properties;
                    }
                }
                break;

            case "LIGHT":
                {
                    Light light = entity_instance.GetComponentInChildren<Light>();
                    if (light != null)
                    {
                        EntityPropsLight props_in = (EntityPropsLight)properties;

                        // Angle, range and intensity are copied as stored, then the hue,
                        // saturation and brightness are turned into an RGB Color.
                        light.spotAngle = props_in.angle;
                        light.range = props_in.range;
                        light.intensity = props_in.intensity;
                        light.color = HSBColor.ConvertToColor(props_in.c_hue, props_in.c_sat, props_in.c_bri);
                    }
                }
                break;

            case "PROP":
                {
                }
                break;

            case "SCRIPT":
                {
                    ScriptBase script = entity_instance.GetComponentInChildren<ScriptBase>();
                    if (script != null)
                    {
                        EntityPropsScript props_in = (EntityPropsScript)properties;
                        script.delay = props_in.delay;

                        // Links are added to the script's existing c_go_link list, which must
                        // already exist.
                        resolveLinks(props_in.entity_link, script.c_go_link);
                    }
                }
                break;

            case "SPECIAL":
                {
                }
                break;

            case "TRIGGER":
                {
                    TriggerBase trigger = entity_instance.GetComponentInChildren<TriggerBase>();
                    if (trigger != null)
                    {
                        EntityPropsTrigger props_in = (EntityPropsTrigger)properties;
                        // One-time, repeat delay, weapon response and size are copied before the
                        // links are resolved into c_go_link.
                        trigger.m_one_time = props_in.one_time;
                        trigger.m_repeat_delay = props_in.repeat_delay;
                        trigger.m_player_weapons = props_in.player_weapons;
                        trigger.m_size = props_in.size;

                        resolveLinks(props_in.entity_link, trigger.c_go_link);
                    }
                }
                break;
        }
    }
}
