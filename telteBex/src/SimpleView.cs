/*
 * A generic WebViewPage that reports navigation and web actions to its owner as onEvtData events
 * keyed by name. It also relays web-service calls and their results between the page script and
 * the native side. A call for a first page shows the loading view, and the matching result runs
 * the named script callback before LoadingView(false).
 */
using Xamarin.Forms;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;

public class SimpleView : WebViewPage{
  public SimpleView(object _del):base(_del){
    // Fixed placeholder values; "{}" is an empty JSON object for the service objects and the
    // parameters.
    this.page   = "simple";
    this.title  = "simple";
    this.description  = "simple";
    this.service_objects_js  = "{}";
    this.host  = "";
    this.stringParam = "{}";
  }
  
  public override void LoadStart(WebNavigatingEventArgs e){
     onEvtData("LoadStart", new Dictionary<string, object>{{"evts", e}});
  }

  public override void LoadEnd(WebNavigatedEventArgs e){    
     onEvtData("LoadEnd", new Dictionary<string, object>{{"evts", e}});
  }

  public override void webServiceObjC(string name, string paramsStr){   
       appDelegate  = Xamarin.Forms.Application.Current;
       log("willWebServiceObjC", name);
       JObject paramsObj  = Utils.jsonData(paramsStr);
       doWebServiceObjC(name, paramsObj);

       // Loading shows when page is absent or at most 1; for example, a request for page 3 loads
       // without it.
       if( paramsObj["param"]["page"]==null || Utils.getInt(paramsObj["param"]["page"])<=1){  
         LoadingView(true);
       }

   }

  public override void didResultsOfWebService(Dictionary<string, object> dict, Dictionary<string, object> info){
        log("didResultsOfWebService.data",Utils.jsonData(dict["data"].ToString())?.ToString()??"");
        log("didResultsOfWebService.info",info);
        string data  = Utils.getEOP(dict["data"].ToString());

        if(info.ContainsKey("methodCallBack")){
            // With methodCallBack "onList", the script run is onList(data), where data is the
            // result of Utils.getEOP.
            runJs(info["methodCallBack"]?.ToString()+"("+data+")");
        }
        
        LoadingView(false);
  }
  
  public override void alertObjC(string paramsStr){
    // Without a ContentPageDelegate no alert can be shown, so the raw string is sent as an event.
    if(ContentPageDelegate == null){
       onEvtData("alertObjC", new Dictionary<string, object>{{"params", paramsStr}});  
        return;
    } 

    string[] dataA = paramsStr.Split(',');
    // "Error,Failed" gives title Error and message Failed; any other comma count, e.g. "a,b,c",
    // shows the whole string as title.
    if(dataA.Length == 2) {
        Utils.viewAlert(ContentPageDelegate, dataA[0], dataA[1]);
    } else {
        Utils.viewAlert(ContentPageDelegate, paramsStr, "");
    }
  }

  public override void switchAction(string type, string i){
      log("switchAction", "switchAction(" + type + "," + i + ")");
      onEvtData("switchAction", new Dictionary<string, object>{{"type",type}, {"params",i}});
  }

  public override void switchActionArray(string[] d){
      log("switchActionArray", "switchActionArray(" + d + ")");
      onEvtData("switchActionArray", new Dictionary<string, object>{{"arrayParams",d}});
  }       

  public void closeDialog(){
      onEvtData("closeDialog", new Dictionary<string, object>{{"close", true}});
  }
}
