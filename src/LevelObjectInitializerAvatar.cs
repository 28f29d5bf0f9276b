using UnityEngine;

// placeholder mono behavior to anchor entity properties that may have been lost during prefab generation
// the level instantiator should look for these guys and convert decorated instances into the actual metadata we want.
public class LevelObjectInitializerAvatar : MonoBehaviour
{

    // avatar attachments
    [Header("Attachments")]
    public GameObject c_prefab_reference;

    /// <summary>
    /// Written when the level is converted; m_guid must be unique, since a repeat makes
    /// registration throw.
    /// </summary>
    [Header("Serialized Configuration")]
    public Overload.EntityGuid m_guid;
    public string m_name;
    public int m_category_index;
    /// <summary>
    /// Picks which one of the props fields below is passed on.
    /// </summary>
    public Overload.EntityPropsType m_entity_props_type;

    public Overload.EntityPropsRobot m_entity_props_robot;
    public Overload.EntityPropsDoor m_entity_props_door;
    public Overload.EntityPropsItem m_entity_props_item;
    public Overload.EntityPropsProp m_entity_props_prop;
    public Overload.EntityPropsScript m_entity_props_script;
    public Overload.EntityPropsTrigger m_entity_props_trigger;
    public Overload.EntityPropsLight m_entity_props_light;
    public Overload.EntityPropsSpecial m_entity_props_special;

}
