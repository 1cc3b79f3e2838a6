/*
 * Interprets the text commands raised by skin objects. Each entry point parses the string into a
 * CommandInfo and branches on its NameSpace, Object, Command, Argument and optional SubCommand.
 * GetVariable reads values from the sound manager, a listbox or the current track. SetVariable
 * writes to the sound manager or a listbox. ExecuteCommand acts on screens, skins, listboxes,
 * playback and the application, and calls GetVariable to resolve listbox selection arguments. All
 * managers are reached through their Current fields, so startup must have set them.
 */
namespace Mobilus
{
	using System;
	using Mobilus.Skin;
	using Mobilus.Skin.InterfaceObjects;
	using Mobilus.Media;
	using Mobilus.FMod;
	using Microsoft.Win32;
  using System.Windows.Forms;
  using System.CodeDom.Compiler;

  public class SystemCommandEvent
  {
    public SystemCommandEvent()
    {
    }

    /// <summary>
    /// Namespaces match case-sensitively here. Unknown namespaces, unknown Music commands and a
    /// missing listbox all return the integer 0, not null, so a caller using "as string" gets null.
    /// </summary>
    public static object GetVariable(string CommandString)
    {
      CommandInfo ci = new CommandInfo(CommandString);

      Helper.Log.Verbose("[COMMAND] Setting Variable with Command: " + ci.ToString());
			
			switch(ci.NameSpace)
			{
				//Sound Namespace
				case "Sound":				
					// The sound manager is keyed by "Object.Command": a command with Object A and
					// Command B is looked up as "A.B".
					return(SoundManager.Current.GetVariable(string.Format("{0}.{1}", ci.Object, ci.Command)));

				case "Listbox":
					Listbox ListboxObj = SkinManager.Current.ActiveSkin.GetListbox(ci.Object);
					if (ListboxObj != null)
						return(ListboxObj.GetFieldValue(ci.Command));
					// Falls through to the final return of 0 when the listbox is missing.
					break;				
				case "Music":
				switch(ci.Command)
				{
					case "CurrentTrackFile":
						Helper.Log.Verbose("[COMMAND] Returning: "+ MediaManager.Current.CurrentTrack);
						// Returns the full path of the item at CurrentTrackID in the current media
						// list.
						return(MediaManager.Current.CurrentMedia.Items[MediaManager.Current.CurrentTrackID].GetFullPath());

					case "CurrentTrackName": 
						return(MediaManager.Current.FormatMediaString());
						
					case "CurrentDirectory":
						return(MediaManager.Current.CurrentTrack);

					case "CurrentArtist":
						return(MediaManager.Current.CurrentMedia.Items[MediaManager.Current.CurrentTrackID].Tag.Artist);

					default:
						return(0);
				}
			}
			return(0);
    }

    /// <summary>
    /// Handles only the Sound and Listbox namespaces; any other namespace is ignored without a log
    /// entry. The sound manager receives Value as a string, while the listbox receives the object
    /// unchanged.
    /// </summary>
    public static void SetVariable(string CommandString, object Value)
		{
			CommandInfo ci = new CommandInfo(CommandString);

      switch(ci.NameSpace)
      {
				//Sound Namespace
        case "Sound":
          SoundManager.Current.SetVariable(string.Format("{0}.{1}", ci.Object, ci.Command), Value.ToString());
          break;
        
				case "Listbox":

          Listbox ListboxObj = SkinManager.Current.ActiveSkin.GetListbox(ci.Object);
					if (ListboxObj != null)
            ListboxObj.SetFieldValue(ci.Command, Value);
          break;
      }
    }
    
    /// <summary>
    /// The namespace is lower-cased before matching, so "Music" and "music" behave alike, but
    /// Command and SubCommand namespaces still match case-sensitively. tmpString carries the value
    /// taken from a subcommand or argument into the skin and music branches.
    /// </summary>
    public static void ExecuteCommand(string CommandString, object Sender)
    {
      CommandInfo ci = new CommandInfo(CommandString);
      string tmpString = "";

      switch(ci.NameSpace.ToLower())
      {
				//Sound Namespace
        case "sound":

          switch(ci.Command)
          {
            case "PlayTestSound":
              // Argument is the component name passed to StereoManager.TestComponent.
              Mobilus.Stereo.StereoManager.Current.TestComponent(ci.Argument);
              break;
            
						default:
              break;
          }
          break;

        case "screen":

          switch(ci.Command)
          {
            // Four synonyms all show the named screen; an empty or null argument does nothing.
            case "ChangeTo":
            case "SwitchTo":
            case "SetScreen":
            case "ShowScreen":
              if((ci.Argument != "")&&(ci.Argument != null))
                SkinManager.Current.ActiveSkin.ShowScreen(ci.Argument);

              break;
			case "HideDropDown":
				SkinManager.Current.ActiveSkin.HideDropDown();
				break;
			case "DropDown":
					if((ci.Argument != "")&&(ci.Argument != null))
						SkinManager.Current.ActiveSkin.DropDownScreen(ci.Argument);
					break;
          }
          break;

        case "skin":
          
          switch(ci.Command)
          {
            case "ShowSkinInfo":
              // Without a subcommand, or with an unknown subcommand namespace, tmpString stays
              // empty and no skin info is shown.
              if(ci.SubCommand != null)
              {
                switch(ci.SubCommand.NameSpace)
                {
                  case "Listbox":
                    Listbox ListboxObj = SkinManager.Current.ActiveSkin.GetListbox(ci.SubCommand.Object);
                    tmpString = (string)ListboxObj.GetFieldValue(ci.SubCommand.Command);
                    break;
                    
                  default:
										Helper.Log.Verbose("Could not understand SubCommand as source: " + ci.SubCommand.ToString());
                    break;
                }
              }
              
							if (tmpString != "")
                SkinManager.Current.ShowSkinInfo(tmpString);
							break;

						// The target skin comes from a listbox field through the subcommand, or
						// otherwise from Argument. The current screen name is captured first so
						// the new skin opens on the screen with the same name. The choice is then
						// saved as StartingSkin so the next start uses it.
						case "ActivateSkin":
              if(ci.SubCommand != null)
              {
                switch(ci.SubCommand.NameSpace)
                {
                  case "Listbox":
                    Listbox ListboxObj = SkinManager.Current.ActiveSkin.GetListbox(ci.SubCommand.Object);
                    tmpString = (string)ListboxObj.GetFieldValue(ci.SubCommand.Command);
                    break;

                  default:
										Helper.Log.Verbose("Could not understand SubCommand as source: "+ci.SubCommand.ToString());
                    break;
                }
              }
              else
              {
                tmpString = ci.Argument;
              }
              
							string CurrentScreen = SkinManager.Current.ActiveSkin.ActiveScreen.Name;
              
							// The lookup is by skin directory name, while StartingSkin is saved
							// from the skin's Name property.
							if ((tmpString != "")&&(tmpString != null)&&(SkinManager.Current.FindSkinByDirectoryName(tmpString) != null))
							{
								SkinManager.Current.ActiveSkin = SkinManager.Current.FindSkinByDirectoryName(tmpString);
								SkinManager.Current.ActiveSkin.ShowScreen(CurrentScreen);
              
								Config.Current.StartingSkin = SkinManager.Current.ActiveSkin.Name;
								Config.Current.SaveConfig();
							}
							else
							{
                Helper.Log.Verbose(string.Format("Cannot switch skins.. skin does not exist! [{0}]", tmpString));
							}
							break;
            
						case "GetSkinList":

              Listbox SkinListbox;
			  // A listbox sender fills itself; any other sender has the target looked up by
			  // Object.
			  if(Sender.GetType() == typeof(Listbox))
				  SkinListbox = (Listbox) Sender;
				else
					SkinListbox = SkinManager.Current.ActiveSkin.GetListbox(ci.Object);
							
				if(SkinListbox != null)
				{
                  SkinManager.Current.GetSkinList(SkinListbox);
				  // The break leaves the switch, so the not-found log below runs only when no
				  // listbox was found.
				  break;
				}
                Helper.Log.Verbose("Could not find Listbox: "+ci.Object);
              break;

            default:
              break;
          }
          break;

        case "listbox":

          Listbox lb = null;

          //maybe its our listbox!?
          if(Sender is Listbox && ci.Object == ((Listbox)Sender).Name)
            lb = (Listbox)Sender;
          else
            lb = SkinManager.Current.ActiveSkin.GetListbox(ci.Object);

					// An empty Command also stops here, before any listbox method runs.
					if(lb.Name == null || ci.Command == "") //GetListbox hands back a blank Listbox for one it cannot find
						break;

          switch(ci.Command)
          {
            case "Scroll":
              // Argument must be an integer string such as "3"; int.Parse throws on anything else.
              lb.Scroll(int.Parse(ci.Argument));
              break;
            
						case "SelectValue":	
              // The argument is itself a command string resolved through GetVariable; a non-string
              // result such as the fallback 0 becomes null.
              lb.SelectValue(GetVariable(ci.Argument) as String);
              break;

            case "SelectItem":
              lb.SelectItem(GetVariable(ci.Argument) as String);
              break;
              
            case "SelectText":
              lb.SelectText(GetVariable(ci.Argument) as String);
              break;
              
            case "DeselectAll":
              lb.DeSelectAll();
              break;

            case "SelectAll":
              lb.SelectAll();
              break;

            default:
              break;
          }
          break;

        case "music":

          switch(ci.Command)
          {
            case "GetMusicList":
            case "GetTrackList":
              Listbox MusicListbox;
              // Same sender-or-lookup choice as GetSkinList.
              if(Sender.GetType() == typeof(Listbox))
                MusicListbox = (Listbox) Sender;
              else
                MusicListbox = SkinManager.Current.ActiveSkin.GetListbox(ci.Object);
              
							if(MusicListbox != null)
							{
								MediaManager.Current.GetMusicList(MusicListbox);
							}
                            else
                            {
                                Helper.Log.Verbose("Could not find Listbox: "+ci.Object);
                            }
                            break;

            case "PlayTrack":
            case "Play":
              tmpString = "";

							// With no subcommand, playback starts from the current media without
							// selecting a file or directory.
							if(ci.SubCommand == null)
							{
								// No subcommand, play from the start
								SoundManager.Current.PlayTrack();
								Helper.Log.Verbose("Playing Default ");
								break;
							}

                switch(ci.SubCommand.NameSpace)
                {
                  case "Listbox":
                    Listbox ListboxObj = SkinManager.Current.ActiveSkin.GetListbox(ci.SubCommand.Object);
                    tmpString = (string)ListboxObj.GetFieldValue(ci.SubCommand.Command);
                    break;

                  default:
											Helper.Log.Verbose("Could not understand SubCommand as source: "+ci.SubCommand.ToString());
											break;
                }
			  // A value with a configured media extension plays that file and makes it the current
			  // track. Any other value is treated as a directory, which becomes current before
			  // playback starts. For example, "song.mp3" plays as a file when ".mp3" is listed,
			  // while "Albums\Rock" opens as a directory.
			  if ( tmpString != "" )
			  {
				// Is this file one of our media extensions
				if (Config.Current.IsMediaExtension(System.IO.Path.GetExtension(tmpString)))
				{			
				  SoundManager.Current.PlayTrack(tmpString);
				  MediaManager.Current.SetCurrentTrack(tmpString);
				  MediaManager.Current.FirstTrack();

				  Helper.Log.Verbose("Playing media / "+ tmpString);
				}
				else
				{
				  MediaManager.Current.SetDirectory(tmpString);
				  SoundManager.Current.PlayTrack();
			      
				  Helper.Log.Verbose("Playing Directory / " + tmpString);
				}
			  }
              else
			  {
				  Helper.Log.Verbose("Play command failed");
			  }
              break;

            case "PauseTrack":
            case "Pause":
              SoundManager.Current.PauseTrack();
              break;

            case "StopTrack":
            case "Stop":
              SoundManager.Current.StopTrack();
              break;
              
            case "PreviousTrack":
            case "PrevTrack":
            case "Back":
              SoundManager.Current.PreviousTrack();
              break;
              
            case "NextTrack":
            case "Next":
              SoundManager.Current.NextTrack();
              break;
              
            // After the directory changes, SoundManager.FirstTrack is called so playback moves to
            // the start of the new directory.
            case "PrevDirectory":
              MediaManager.Current.PreviousDirectory();
              SoundManager.Current.FirstTrack();
              break;
              
            case "NextDirectory":
              MediaManager.Current.NextDirectory();
              SoundManager.Current.FirstTrack();
              break;
              
            case "AdjustVolume":
              // Argument is a percentage: "10" becomes 10 / 100 = 0.1. An empty argument steps by
              // 0.05, the same as VolumeUp.
              if(ci.Argument != "")
                SoundManager.Current.AdjustVolume(((float.Parse(ci.Argument))/100));
              else
                SoundManager.Current.AdjustVolume(0.05F);

              break;
              
            case "VolumeUp":
              SoundManager.Current.AdjustVolume(0.05F);
              break;
              
            case "VolumeDown":
              SoundManager.Current.AdjustVolume(-0.05F);
              break;
              
            case "MuteTrack":
            case "Mute":
              SoundManager.Current.MuteVolume();
              break;

            default:
              break;
          }
          break;

        case "app":
          switch(ci.Command)
          {
            case "Exit":
              // Exit goes through Die, so it shows the message box and ends the process with the
              // same code as a fatal error.
              MobilusApp.Die("User Requested an Exit");
              break;
          }
          break;

        // An empty namespace is ignored without logging; any other unrecognised namespace is
        // logged at debug level.
        case "":
          break;

        default:
          Helper.Log.Debug(string.Format("Received Unknown Command: {0}",ci.ToString()));
          break;
      }
    }
  }
}
