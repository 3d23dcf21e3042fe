/*
 * Turns the configuration section into a HyperSettings object when the .NET configuration system
 * asks for it. Child nodes are matched by name ignoring case; unknown nodes are skipped, and
 * absent attributes leave the HyperSettings defaults in place.
 */
#define LICENSED

using System;
using System.Configuration;
using System.Xml;

namespace Hyper.TallaVel
{

internal class HyperSettingsSectionHandler : IConfigurationSectionHandler
{
	public object Create(object parent, object configContext, XmlNode section)
    {
      HyperSettings hyperSettings = new HyperSettings();

      foreach (XmlNode child in section.ChildNodes)
      {
         if (child.Name.ToLower() == "log")
         {
            if (child.Attributes["level"] != null)
            {
               // Convert.ToInt32 throws on a non-numeric level, so a bad value fails the whole
               // section.
               hyperSettings.Log.Level = Convert.ToInt32(child.Attributes["level"].InnerText);
            }
            else
            {
               throw new Exception("Specify level for tallaVel/hyperSettings/log node");
            }
         }
         if (child.Name.ToLower() == "serverbrowser")
         {
            if (child.Attributes["mode"] != null)
            {
               // Values must be exactly "off" or "on" in lower case; for example mode="On" reaches
               // the throw below.
               if (child.Attributes["mode"].InnerText == "off")
               {
                  hyperSettings.ServerBrowserEnabled = false;
               }
               else if (child.Attributes["mode"].InnerText == "on")
               {
                  hyperSettings.ServerBrowserEnabled = true;
               }
               else
               {
                  throw new Exception("Specify level for tallaVel/hyperSettings/serverBrowser/mode node");
               }
            }
            // listenEvents is checked independently of mode, so either one may be set alone.
            if (child.Attributes["listenEvents"] != null)
            {
               if (child.Attributes["listenEvents"].InnerText == "off")
               {
                  hyperSettings.ServerEventsEnabled = false;
               }
               else if (child.Attributes["listenEvents"].InnerText == "on")
               {
                  hyperSettings.ServerEventsEnabled = true;
               }
               else
               {
                  throw new Exception("Specify level for tallaVel/hyperSettings/serverBrowser/listenEvents node");
               }
            }
         }
      }
		
      return hyperSettings;
   }
}

}
