/*
 * Shows one of five attribute icons in a main slot and, optionally, one in a sub slot, then fades
 * whichever two are shown. Parse must run first: it walks the children of this object, picks out
 * the main and sub anchor groups by name, and caches each icon object in the fields for its slot.
 * SetIconActive then turns on the icon at an index from 0 to 4, hides the rest and remembers the
 * shown object per slot. SetAlpha applies a transparency only to those two remembered objects.
 */
using UnityEngine;
using System.Linq;
using System;

public class AttrIconController : MonoBehaviour {

    /// <summary>
    /// Anchor names are matched with Contains, so a child named, for example, "MAIN_ATTR_Root"
    /// counts as the main anchor.
    /// </summary>
    private static readonly string ANCHOR_MAIN_ATTR = "MAIN_ATTR";
    private static readonly string ANCHOR_SUB_ATTR = "SUB_ATTR";
    /// <summary>
    /// Icon name fragments, also matched with Contains; the index SetIconActive takes follows this
    /// order, fire 0 through light 4.
    /// </summary>
    private static readonly string ATTR_ICON_OBJECT_NAME_FIRE = "00_Fire";
    private static readonly string ATTR_ICON_OBJECT_NAME_WATER = "01_Water";
    private static readonly string ATTR_ICON_OBJECT_NAME_THUNDER = "02_Thunder";
    private static readonly string ATTR_ICON_OBJECT_NAME_DARK = "03_Dark";
    private static readonly string ATTR_ICON_OBJECT_NAME_LIGHT = "04_Light";

    private GameObject m_mainAttrObj_Fire;
    private GameObject m_mainAttrObj_Water;
    private GameObject m_mainAttrObj_Thunder;
    private GameObject m_mainAttrObj_Dark;
    private GameObject m_mainAttrObj_Light;
    private GameObject m_subAttrObj_Fire;
    private GameObject m_subAttrObj_Water;
    private GameObject m_subAttrObj_Thunder;
    private GameObject m_subAttrObj_Dark;
    private GameObject m_subAttrObj_Light;

    /// <summary>
    /// The object last switched on in each slot; SetAlpha reads only these two.
    /// </summary>
    private GameObject m_currentActiveMainAttrObj;
    private GameObject m_currentActiveSubAttrObj;
    

    /// <summary>
    /// Only direct children are checked, and a name containing both anchor fragments goes to the
    /// main slot because the main test comes first.
    /// </summary>
    public void Parse() {
        foreach ( Transform child in transform ) {
            if ( child.name.Contains( ANCHOR_MAIN_ATTR ) ) {
                ParseMainAttr( child );
            } else if ( child.name.Contains( ANCHOR_SUB_ATTR ) ) {
                ParseSubAttr( child );
            }
        }
    }

    private void ParseMainAttr( Transform _root ) {
        if ( _root == null ) return;

        // When several children match the same fragment, the later one in hierarchy order
        // overwrites the earlier one.
        foreach ( Transform child in _root.transform ) {
            if ( child.name.Contains( ATTR_ICON_OBJECT_NAME_FIRE ) ) {
                m_mainAttrObj_Fire = child.gameObject;
            } else if ( child.name.Contains( ATTR_ICON_OBJECT_NAME_WATER ) ) {
                m_mainAttrObj_Water = child.gameObject;
            } else if ( child.name.Contains( ATTR_ICON_OBJECT_NAME_THUNDER ) ) {
                m_mainAttrObj_Thunder = child.gameObject;
            } else if ( child.name.Contains( ATTR_ICON_OBJECT_NAME_DARK ) ) {
                m_mainAttrObj_Dark = child.gameObject;
            } else if ( child.name.Contains( ATTR_ICON_OBJECT_NAME_LIGHT ) ) {
                m_mainAttrObj_Light = child.gameObject;
            }
        }
    }

    private void ParseSubAttr( Transform _root ) {
        if ( _root == null ) return;

        foreach ( Transform child in _root.transform ) {
            if ( child.name.Contains( ATTR_ICON_OBJECT_NAME_FIRE ) ) {
                m_subAttrObj_Fire = child.gameObject;
            } else if ( child.name.Contains( ATTR_ICON_OBJECT_NAME_WATER ) ) {
                m_subAttrObj_Water = child.gameObject;
            } else if ( child.name.Contains( ATTR_ICON_OBJECT_NAME_THUNDER ) ) {
                m_subAttrObj_Thunder = child.gameObject;
            } else if ( child.name.Contains( ATTR_ICON_OBJECT_NAME_DARK ) ) {
                m_subAttrObj_Dark = child.gameObject;
            } else if ( child.name.Contains( ATTR_ICON_OBJECT_NAME_LIGHT ) ) {
                m_subAttrObj_Light = child.gameObject;
            }
        }
    }

    /// <summary>
    /// Indexes 0 to 4 pick fire, water, thunder, dark and light; any other value, like the default
    /// -1 for the sub slot, hides every icon in that slot.
    /// </summary>
    public void SetIconActive( int _mainAttr, int _subAttr = -1 ) {
        // Reset so a pick from an earlier call is not kept. With _mainAttr 2 the thunder call
        // overwrites this, but with an out-of-range index the current object stays the fire icon
        // even though it was just hidden.
        m_currentActiveMainAttrObj = m_mainAttrObj_Fire;

        SwitchActive( m_mainAttrObj_Fire, ref m_currentActiveMainAttrObj, _mainAttr == 0 );
        SwitchActive( m_mainAttrObj_Water, ref m_currentActiveMainAttrObj, _mainAttr == 1 );
        SwitchActive( m_mainAttrObj_Thunder, ref m_currentActiveMainAttrObj, _mainAttr == 2 );
        SwitchActive( m_mainAttrObj_Dark, ref m_currentActiveMainAttrObj, _mainAttr == 3 );
        SwitchActive( m_mainAttrObj_Light, ref m_currentActiveMainAttrObj, _mainAttr == 4 );

        m_currentActiveSubAttrObj = m_subAttrObj_Fire;

        SwitchActive( m_subAttrObj_Fire, ref m_currentActiveSubAttrObj, _subAttr == 0 );
        SwitchActive( m_subAttrObj_Water, ref m_currentActiveSubAttrObj, _subAttr == 1 );
        SwitchActive( m_subAttrObj_Thunder, ref m_currentActiveSubAttrObj, _subAttr == 2 );
        SwitchActive( m_subAttrObj_Dark, ref m_currentActiveSubAttrObj, _subAttr == 3 );
        SwitchActive( m_subAttrObj_Light, ref m_currentActiveSubAttrObj, _subAttr == 4 );
    }

    /// <summary>
    /// Null targets, meaning icons Parse never found, are skipped and leave the current object
    /// unchanged.
    /// </summary>
    private void SwitchActive( GameObject _targetObj, ref GameObject _currentActiveObject, bool _active ) {
        if ( _targetObj == null ) return;

        _targetObj.SetActive( _active );
        if ( _active ) {
            _currentActiveObject = _targetObj;
        }
    }

    public void SetAlpha( float _alpha ) {
        SetTargetAlpha( m_currentActiveMainAttrObj, _alpha );
        SetTargetAlpha( m_currentActiveSubAttrObj, _alpha );
    }

    /// <summary>
    /// Color is a struct, so it is read out, its alpha changed, and then assigned back to the
    /// material.
    /// </summary>
    private void SetTargetAlpha( GameObject _target, float _alpha ) {
        if ( _target == null ) return;

        Renderer renderer = _target.GetComponent<Renderer>();

        if ( renderer == null || renderer.material == null ) return;

        Color color = renderer.material.color;
        color.a = _alpha;
        renderer.material.color = color;
    }
}
