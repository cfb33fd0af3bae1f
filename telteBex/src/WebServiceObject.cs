/*
 * Keeps a registry of named service descriptions with a default host, shared headers and settings
 * that fill in whatever a description leaves out. WebService reads descriptions by name through
 * getWs. Services registered without their own headers are rebound to the current shared headers
 * on each lookup, so a later setHeader reaches them. Headers can be persisted with setHeader and
 * are reloaded by initHeader under the same key.
 */
using System;
using System.Collections.Generic;

public class WebServiceObject
{
    Dictionary<string, Object> servicesDictionary;
    Dictionary<string, Object> Headers;
    Dictionary<string, Object> Settings;
    string Host = "";

    public WebServiceObject(string host)
    {
        servicesDictionary = new Dictionary<string, Object>();

        {

            Host = host!=null ? host : null;

            Headers = new Dictionary<string, Object>();
            Settings = new Dictionary<string, Object>();

            initHeader();
        }
    }

    /// <summary>
    /// A non-null header dictionary is kept by reference, so later changes to it by the caller show
    /// up in requests; saved headers are loaded only when it is null.
    /// </summary>
    public WebServiceObject(string host, Dictionary<string, Object> header)
    {
        servicesDictionary = new Dictionary<string, Object>();

        {
            Host = host != null ? host : null;
            Headers =  header != null ? header : new Dictionary<string, Object>();
            Settings = new Dictionary<string, Object>();

            if (header == null) initHeader();
        }
    }

    public WebServiceObject(string host, Dictionary<string, Object> header, Dictionary<string, Object> settings)
    {
        servicesDictionary = new Dictionary<string, Object>();

        {

            Host = host != null ? host : null;
            Headers =  header != null ? header : new Dictionary<string, Object>();
            Settings = settings != null ? settings : new Dictionary<string, Object>();

            if (header == null) initHeader();
        }
    
    }

    /// <summary>
    /// Returns false instead of throwing when the description is rejected. That happens with a null
    /// host, a duplicate name, a null description, or a non-bool exclude flag, since these casts
    /// throw. For example {path: "/login", method: "POST"} gets Host, the shared headers, empty
    /// param and post, and both exclude flags true unless Settings says otherwise.
    /// </summary>
    public bool addService(string name, Dictionary<string, Object> serDictionary)
    {
        bool result = false;
        try
        {
            {
            
        
                Dictionary<string, Object> addService = new Dictionary<string, Object>(); 
                addService.Add("host", serDictionary.ContainsKey("host") ? serDictionary["host"] : ((Host!=null)? Host : null) );
                addService.Add("path", serDictionary.ContainsKey("path") ? serDictionary["path"] : "" );
                addService.Add("headers", serDictionary.ContainsKey("headers") ? serDictionary["headers"] : ((Headers==null) ? new Dictionary<string, Object>(): Headers) );
                // Records whether the headers came from the description, which getService relies
                // on to decide whether to rebind them.
                addService.Add("ownHeaders", serDictionary.ContainsKey("headers"));
                addService.Add("method", serDictionary.ContainsKey("method") ? serDictionary["method"] : "GET" );
                addService.Add("param", serDictionary.ContainsKey("param") ? serDictionary["param"] : new Dictionary<string, Object>());
                addService.Add("post", serDictionary.ContainsKey("post") ? serDictionary["post"] : new Dictionary<string, Object>());
                addService.Add("excludeParamIsNull", serDictionary.ContainsKey("excludeParamIsNull") ? (bool)serDictionary["excludeParamIsNull"] : ((Settings.ContainsKey("excludeParamIsNull")) ? Settings["excludeParamIsNull"] : true) );
                addService.Add("excludePostIsNull", serDictionary.ContainsKey("excludePostIsNull") ? (bool)serDictionary["excludePostIsNull"] : ((Settings.ContainsKey("excludePostIsNull")) ? Settings["excludePostIsNull"] : true) );

                if (addService["host"] != null)
                {
                    servicesDictionary.Add(name, addService);
                    result = true;
                }
                else
                    Utils.log("WebServiceObject.addService  : % ", "host can't be null");

            }

        }
        catch (Exception ex)
        {
            Utils.log("WebServiceObject.addService.error  : % ", ex);
        }


        return result;
    }

    /// <summary>
    /// Returns the stored dictionary itself, not a copy, so changes made by a caller alter the
    /// registry.
    /// </summary>
    public Dictionary<string, Object> getService(string name)
    {
        Dictionary<string, Object> webservice = null;
        {
            try
            {
                webservice = (servicesDictionary != null && servicesDictionary.ContainsKey(name)) ?
                        (Dictionary<string, Object>)servicesDictionary[name] :
                        null;
                


                // A service registered with headers of its own keeps them; the others follow Headers.
                if (Headers != null && webservice != null && !(bool)webservice["ownHeaders"])
                    webservice["headers"] = Headers;

                // For an unknown name this lookup throws KeyNotFoundException, which is caught;
                // null is still returned.
                Utils.print_r("webObjService.getService:" + name, servicesDictionary[name], " ");
            }
            catch (Exception ex)
            {
                Utils.log("WebServiceObject.getService:" + name, ex);
            }
        }
        return webservice;
    }
    
    /// <summary>
    /// Replaces the shared header dictionary by reference. Services without their own headers use
    /// it from their next lookup. With persistent true it is also saved under the key initHeader
    /// reads.
    /// </summary>
    public Dictionary<string, Object> setHeader(Dictionary<string, Object> _header, bool persistent=true)
    {
        if (persistent)
        {
            Utils.saveData("webObjService_Headers", _header);
        }
        Headers = _header;

      Utils.print_r("webObjService._header ", _header, " ");

        Utils.print_r("webObjService.Headers ", Headers, " ");

        return Headers;
    }

    /// <summary>
    /// Copies the saved headers in; when nothing is saved, Headers stays as it was.
    /// </summary>
    public void initHeader()
    {
        Dictionary<string, Object> headers = (Dictionary<string, Object>)Utils.loadData("webObjService_Headers", true);
        
        if (headers != null)
        {
            Headers = new Dictionary<string, Object>(headers); 
        }
    }
    
    public Dictionary<string, Object> getWs(string name)
    {
        return getService(name);
    }
}
