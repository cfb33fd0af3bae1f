/*
 * A WebViewPage that logs web actions and hands each single action to the delegate's
 * didMenuAction, while array actions are only logged.
 */
using telteBex;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;

public class MenuView : WebViewPage{
  public MenuView( ViewPage _ViewPageDelegate):base(_ViewPageDelegate){
  }
  
  public override void LoadEnd(WebNavigatedEventArgs e){
  }    
  
  public void menuOpen(bool open){
  }
  
  public override void alertObjC(string paramsStr){ 
     base.alertObjC(paramsStr);
  }
    
  public override void switchAction(string type, string i){
      log("switchAction", "switchAction(" + type + "," + i + ")");
      actionGo(type, i);
  }
  
  
  public override void switchActionArray(string[] d){
     log("switchActionArray", "switchActionArray(" + d + ")");
  }      
  
  /// <summary>
  /// Both strings pass through unchanged, e.g. switchAction("open","2") calls
  /// didMenuAction("open","2").
  /// </summary>
  public void actionGo(string name, string d){
      log("actionGo", "actionGo(" + name + ", " + d + ")");
      ViewPageDelegate.didMenuAction(name, d);
  }
  
}
