/*
 * Places a banner object at the position its data gives and wires its button so that a press opens
 * a web page whose address is built from a host prefix and the data's relative url. If the data
 * carries a dialog message, the press first shows a yes/no dialog and opens the page only on a
 * result of 1. Setup must run before a press, because the press handler reads the stored data and
 * does nothing while it is null.
 */
using UnityEngine;
using System;//Action<>
using SimpleJson;

public class WorldObjectBannerController : MonoBehaviour {
  //===========================================================================
  //===========================================================================
  private const string GO_KEY_ROOT = "ROOT";
  private const string GO_KEY_BUTTON = "BUTTON";
  //===========================================================================
  //===========================================================================
  private WorldObjectBannerData m_data = null;
  //===========================================================================
  //===========================================================================
  public void Setup(WorldObjectBannerData data){
    m_data = data;

    // Only x and y come from the data; the existing local z is kept.
    Vector3 pos = gameObject.transform.localPosition;
    pos.x = m_data.posX;
    pos.y = m_data.posY;
    gameObject.transform.localPosition = pos;

    // If ROOT or its BUTTON child is missing, the object is still positioned but the button stays
    // unwired.
    var root = transform.Find( GO_KEY_ROOT );
    if( root == null )
      return ;

    var buttonTransfrom = root.Find( GO_KEY_BUTTON );
    if( buttonTransfrom == null )
      return ;

    var button = buttonTransfrom.GetComponent<EX2D_Button>();
    if( button != null ){
      button.CallBackClass = gameObject;
      // The handler is named by string, so renaming OnPressedButton would leave this name pointing
      // at nothing, with no compile error.
      button.MethodToInvoke = "OnPressedButton";
    }
  }
  //===========================================================================
  //===========================================================================
  private void OnPressedButton( EX2D_Button button ){
    if( m_data == null )
      return ;

    string url = AbstractNetworkAction.HOST + m_data.url;

    if( !String.IsNullOrEmpty( m_data.dialogMsg ) ){
      TryOpenDialog( m_data.dialogTitle, m_data.dialogMsg, 
        delegate ( int dialogResult ){
          // Only result 1 opens the page; any other result closes with no action.
          if( dialogResult == 1 ){
            TryOpenWebView( url );
          }
        }
      );
    }else{
      TryOpenWebView( url );
    }
  }
  //===========================================================================
  //===========================================================================
  private void TryOpenDialog( string title, string msg, Action<int> onEnd ){
    if( String.IsNullOrEmpty( msg ) ){
      // An empty message reports 0, so a caller that expects 1 takes no action.
      if( onEnd != null )
        onEnd( 0 );
      return;
    }
    
    Utils.ShowYesNoDialog( msg, onEnd, title );
  }
  //===========================================================================

  //===========================================================================
  private void TryOpenWebView( string url ){
    if( String.IsNullOrEmpty( url ) )
      return ;
    
    Utils.ShowWebView( url, string.Empty, null );
  }
}
