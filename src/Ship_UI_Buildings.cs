/*
 * Shows a base's building buttons, coloring each by whether it can be built and filling its
 * progress bar from the building's level. Button object names must match eBuilding names, which
 * map each button to an index in the base's building manifest array, with eBuilding.num marking no
 * match. A click focuses the camera on the building and opens its window.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Ship_UI_Buildings : MonoBehaviour {
public        Ship_UI_Building buildingWindow;

public GameObject[] buildingButtons;

public        Color colorDisabled;

private       Color colorFull;

private       GameObject[] buttonsProgressEmpty;
private       GameObject[] buttonsProgress;

public virtual void Start() {
  CameraMovement.lookAtBuilding = eBuilding.num;
  }

public virtual void OnEnable() {
  CheckAllBuildingButtonsPresent();
  UpdateBuildingButtons();
  }

/// <summary>
/// Returns eBuilding.num instead of throwing when the name is not an enum member.
/// </summary>
public virtual eBuilding BuildingTypeFromName( string name ) {
  if( !Enum.IsDefined( typeof(eBuilding), name ) ) return eBuilding.num;
  return (eBuilding)Enum.Parse( typeof(eBuilding), name );
  }

public virtual GameObject GetBuildingButton( eBuilding type ) {
  for( int i = 0; i < buildingButtons.Length; i++ )
    if( BuildingTypeFromName( buildingButtons[i].gameObject.name ) == type )
      return buildingButtons[i];
  return null;
  }

/// <summary>
/// Logs, without stopping, each button named after no building type and each building type with no
/// button.
/// </summary>
public virtual void CheckAllBuildingButtonsPresent() {
  // test if all buttons names are valid
  for( int i = 0; i < buildingButtons.Length; i++ )
    if( BuildingTypeFromName( buildingButtons[i].gameObject.name ) == eBuilding.num )
      Debug.LogError( "Invalid building name " + buildingButtons[i].name + " - must be name from enum eBuilding" );

  // test if all buttons are present
  for( int i = 0; i < (int)eBuilding.num; i++ ) {
    var b = (eBuilding)i;
    if( !GetBuildingButton( b ) ) Debug.LogError( "Missing button for building " + b );
    }
  }

public virtual void UpdateBuildingButtons() {
  // Child "ProgressEmpty" and "Progress" objects are found once and cached by button index;
  // missing ones stay null and are skipped below.
  if( buttonsProgressEmpty == null ) {
    buttonsProgressEmpty = new GameObject[buildingButtons.Length];
    buttonsProgress = new GameObject[buildingButtons.Length];

    for( int i = 0; i < buildingButtons.Length; i++ ) {
      Transform t = buildingButtons[i].gameObject.transform.Find( "ProgressEmpty" );
      if( t ) buttonsProgressEmpty[i] = t.gameObject;
      t = buildingButtons[i].gameObject.transform.Find( "Progress" );
      if( t ) buttonsProgress[i] = t.gameObject;
      }
    }

  // The first button's starting color becomes the full color, read before any button is recolored.
  if( colorFull == default(Color) )
    colorFull = buildingButtons[0].renderer.material.color;

  Manifest[] buildings = Player.GetBuildingsInThisBase();

  foreach( Manifest m in buildings )
    if( m != null ) BData.Process( m );

  for( int i = 0; i < buildingButtons.Length; i++ ) {
    eBuilding type = BuildingTypeFromName( buildingButtons[i].gameObject.name );

    // find required prev building
    eBuilding typeRequired = BData.PrevRequired( type );

    // set active['full color'] for buildingButtons which base allows to build
    if( ( buildings[(int)type] != null )
    || ( typeRequired == eBuilding.num )
    || ( buildings[(int)typeRequired] != null )
      ) buildingButtons[i].renderer.material.color = colorFull;
    else buildingButtons[i].renderer.material.color = colorDisabled;

    // set loading bar enabled\disabled
    if(  buttonsProgressEmpty[i] ) buttonsProgressEmpty[i].SetActive( buildings[(int)type] != null );
    if(  buttonsProgress[i]      ) buttonsProgress[i].SetActive( buildings[(int)type] != null );

    // update loading bar value
    if( ( buildings[(int)type] != null )
    &&  buttonsProgress[i]
      ) buttonsProgress[i].renderer.material.SetFloat("_ProgressPos", buildings[(int)type].b_level / 6.0f * buttonsProgress[i].renderer.material.GetTextureScale( "_MainTex" ).x );
    }
  }

public virtual void OnClickBuilding( string name ) {
  Manifest[] buildings = Player.GetBuildingsInThisBase();

  eBuilding type = BuildingTypeFromName( name );

  CameraMovement.lookAtBuilding = type;
  // The manifest passed is null when the building does not exist yet.
  buildingWindow.InitInt( type, buildings[(int)type] );
  }

public virtual void Main() {}
}
