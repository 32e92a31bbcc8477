using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Resources;
using System.Xml;
using PrireRia.Meters;
using Path = System.IO.Path;
using PrireRia.Utils;
namespace PrireRia.Parm
{
	//ParmTreeManager is the class that has everything

	// to do with the .par files in the folders. In this

	// class one can read .par files, write .par files,

	// confirm paraemters and export and import parameters.

	public partial class ParmTreeManager
	{
		public Hashtable properties;
		Hashtable sharedparameters;
		public readonly Hashtable unitdefvalues;
		public Hashtable Listofparmitems;
		public Hashtable Listofparmtreeitems;

		//This is a copy of the unit.ini file used by the parmtreemanager

		public XmlDocument unitDoc;

		public Hashtable unitNames;

		// this hashtable is used to hold all ParmUsers defined in the ParmUsers.par file.

		public Hashtable ParmUsers;

		public string UserName;

		public bool HasUserRights;

		public ParmSuperUser LoggedInSuperUser;

		public List<ParmTreeItem> BadImportValues;

		public List<ParmItem> BadDRItems;

		public Dictionary<string, List<ParameterEnum>> ParameterEnums;

		public ParmTreeManager()
		{
			Meter = null;
			ParmFilePath = string.Empty;
			Root = new ParmTreeItem();
			DefFile = new XmlDocument();
			properties = new Hashtable();
			sharedparameters = new Hashtable();
			unitdefvalues = new Hashtable();
			Listofparmitems = new Hashtable();
			Listofparmtreeitems = new Hashtable();
			EventMessages = new List<EventItem>();
			EventSignals = new List<EventItem>();
			ResultItems = new Dictionary<string, ResultItem>();
			ParameterEnums = new Dictionary<string, List<ParameterEnum>>();
			BadImportValues = new List<ParmTreeItem>();
			AFBs = new List<AFBFile>();
			SFBs = new List<AFBFile>();
			ParmUsers = new Hashtable();
			BadDRItems = new List<ParmItem>();
			UserName = string.Empty;
			HasUserRights = false;
			LoggedInSuperUser = new ParmSuperUser();
			EventMessages.Add(new EventItem
			{
				Name = "Unassigned",
				FullName = "Unassigned"
			});
			EventSignals.Add(new EventItem
			{
				Name = "Unassigned",
				FullName = "Unassigned"
			});
		}

		public ParmTreeManager(Meter meter,
								string path,
								List<string> excludedir = null,
								BackgroundWorker bw = null,
								string username = "")
		{
			Meter = meter;
			ParmFilePath = path;
			Root = new ParmTreeItem();
			DefFile = new XmlDocument();
			properties = new Hashtable();
			unitdefvalues = new Hashtable();
			Listofparmitems = new Hashtable();
			Listofparmtreeitems = new Hashtable();
			EventMessages = new List<EventItem>();
			EventSignals = new List<EventItem>();
			ResultItems = new Dictionary<string, ResultItem>();
			ParameterEnums = new Dictionary<string, List<ParameterEnum>>();
			AFBs = new List<AFBFile>();
			SFBs = new List<AFBFile>();
			ParmUsers = new Hashtable();
			BadDRItems = new List<ParmItem>();
			BadImportValues = new List<ParmTreeItem>();
			UserName = username;
			if (meter != null)
			{
				Version28 = meter.Version28;
			}
			else
			{
				Version28 = true;
			}

			//Add an Unassigned entry as the first item of the Event

			// message list and event message list.

			//This is needed because there may not be anything in the

			// directory - but the user might want to edit them anyway.

			EventMessages.Add(new EventItem
			{
				Name = "Unassigned",
				FullName = "Unassigned"
			});
			EventSignals.Add(new EventItem
			{
				Name = "Unassigned",
				FullName = "Unassigned"
			});

			//Checks the user rights - used in paste

			CheckUserRights();

			//Throws shared parameters on to the tree - these are paramters

			// that have more than one instance;

			//This method initializes all the shared parameters.

			InitSharedParameters();

			//Initialize the dictionary of users that have ini parameters

			InitParmUsers(username);

			//Takes the list of paths that need to be excluded - this is a

			// list such as Common$DebugSetPar$etc

			//Goes through all the files in the workspace, and puts them

			// nicely on a Hierarchical tree of

			//ParmTreeItems (which is a class), this one can introspect by

			// checking the xpath of each item.

			//There is a var called def path - this is the definition file path

			//which is read in separately.

			InitParmTree(excludedir, bw);
		}

		public bool Version28 { get; set; }

		// a list of any AFBs that are used errors in a file.

		public List<AFBFile> AFBs { get; set; }

		// this bit of hashtable keeps a list of all event messages
		//(which are used for farc devices)

		public List<EventItem> EventMessages { get; set; }

		// this bit of hashtable keeps a list of all the event signals.

		public List<EventItem> EventSignals { get; set; }

		//defines a ComMan meter connection

		public Meter Meter { get; private set; }

		// This is a variable that will record the parmfilepath that is

		//passed in when the ParmTreeManager is loaded.

		public string ParmFilePath { get; set; }

		// This is a Hashtable that is going to keep the reuslts of

		//inlife parameterization, so that we have a quick handle

		//on the cryptic results.

		public Dictionary<string, ResultItem> ResultItems { get; set; }

		//Root is the root of the tree - each child node maintains

		//a strong reference to this root.

		public ParmTreeItem Root { get; set; }

		// a list of any SFBs that are used errors in a file.

		public List<AFBFile> SFBs { get; set; }

		public XmlDocument DefFile { get; set; }

		public static string DecodeFromUtf8(string utf8String)
		{
			// copy the string as UTF-8 bytes.
			var utf8Bytes = new byte[utf8String.Length];
			for (var i = 0; i < utf8String.Length; ++i)
			{
				utf8Bytes[i] = (byte)utf8String[i];
			}

			return Encoding.UTF8.GetString(utf8Bytes, 0, utf8Bytes.Length);
		}

		//This method assumes there is a successfull parameterization that has

		// been carried out in a directory.

		//We enumerate all the parameters that are within the .par directory and

		// check to see if they have been confirmed and updated,

		//Generate an error report

		public List<ParmValue> CheckIfValid(FarcManager farcman, string afbname = "", string io = "I01", bool update = false)
		{
			var invalidvalues = new List<ParmValue>();
			foreach (ParmTreeItem p in Root.Children)
			{
				//This section is going to pick out the AFB and I0x combination and

				//get all the parameter tags and values in each of them.

				//Parse the afbname and io number and then check

				//to the stored values in the PathList and ParmItems list.

				//Get the XPath name

				//Use the XPathName to find the farc node that exists

				//Check if the parameters are the same

				//Check the instance number for multiple path types....

				if (afbname == string.Empty)
				{
					//If it is empty check everything
					if (!p.Name.Contains("Users"))//dont want to check these
					{
						GoThroughAllNodes(p, invalidvalues, farcman, update);
					}
				}
				else
				{
					//Specific AFB+IO
					if (p.ParPath.Contains(afbname) && p.ParPath.Contains(io))
					{
						GoThroughAllNodes(p, invalidvalues, farcman, update);
					}
				}
			}
			return invalidvalues;
		}

		public void GoThroughAllNodes(ParmTreeItem pti,
										List<ParmValue> values,
										FarcManager farcman,
										bool update = false)
		{
			foreach (ParmTreeItem ptichild in pti.Children)
			{
				if (ptichild.SecurityType != string.Empty)
				{
					var fn = (FarcNode)farcman.FarcNodes[
						ptichild.XPath];
					if (fn != null && fn.UsR != null && !farcman.CheckIfValid(fn, ptichild.SecurityType))
					{
						values.Add(new ParmValue
						{
							Name = ptichild.ParXPath,
							Value = fn.UsR,
							OldValue = ptichild.SecurityType,
							DefPath = ptichild.DefPath,
							ParPath = ptichild.ParPath
						});
						if (update)
						{
							ptichild.SecurityType = fn.UsR;
						}
					}
				}

				GoThroughAllNodes(ptichild, values, farcman, update);
			}

			foreach (var pi in pti.ParmItems)
			{
				var fn = (FarcNode)farcman.FarcNodes[
					pi.XPath];
				if (fn != null)
				{
					var first = fn.Path.Split('/')[0];
					if ((first == "Users" && !string.IsNullOrEmpty(fn.Rn))
						|| (first != "Users" && !string.IsNullOrEmpty(fn.UsR)))
					{
						if (!farcman.CheckIfValid(fn, pi.SecurityType, pi.Val))
						{
							if (string.IsNullOrEmpty(fn.Rn))
							{
								values.Add(new ParmValue
								{
									Name = pi.ParXPath,
									Value = fn.UsR,
									OldValue = pi.SecurityType,
									DefPath = pi.DefPath,
									ParPath = pi.ParPath
								});
								if (update)
								{
									pi.SecurityType = fn.UsR;
								}
							}
							else
							{
								values.Add(new ParmValue
								{
									Name = pi.ParXPath,
									Value = fn.Rn,
									OldValue = pi.SecurityType,
									DefPath = pi.DefPath,
									ParPath = pi.ParPath
								});
								if (update)
								{
									pi.SecurityType = fn.UsR;
								}
							}
						}
					}
				}
			}
		}

		#region Static Methods

		public static string GetFullNameFromParmItem(ParmTreeItem p,
													string baseName)
		{
			var newFullName = baseName;
			var parmTreeItem = p;

			while (parmTreeItem != null && parmTreeItem.ParXPath != string.Empty && parmTreeItem.Name != string.Empty)
			{
				newFullName = parmTreeItem.Name + "." + newFullName;
				parmTreeItem = parmTreeItem.Parent;
			}

			return newFullName;
		}

		public static string GetUniCodeValue(string line)
		{
			while (line.Contains("\\u"))
			{
				var index = line.IndexOf("\\u");
				var substr = line.Substring(index + 2, 4);
				var unicodeVal = (char)int.Parse(substr, NumberStyles.AllowHexSpecifier);
				line = line.Replace("\\u" + substr, unicodeVal.ToString());
			}
			return line;
		}

		#endregion

		#region Add Items to Hashtable of ParmTreeItems and ParmItems

		public void AddAllSubChildrenItems(ParmTreeItem ptichild)
		{
			try
			{
				foreach (var p in ptichild.ParmItems)
				{
					AddToParmItems(p);
				}

				foreach (ParmTreeItem pti in ptichild.Children)
				{
					AddToParmTreeItems(pti);
					AddAllSubChildrenItems(pti);
				}
			}
			catch (Exception ex)
			{
				Utils.Utils.WriteException(ex);
			}
		}

		public void AddEndOfLineCharacters(
											string pi)
		{
			TextReader tr =
				new StreamReader(pi.Replace("file:///", string.Empty));

			//We need to make sure that the file has a carriage return at the end,

			// otherwise our head file
			//merge at the end point will produce one big line, and fcs will not recognize
			//it. In List/At it is this character to recognize the opening
			//of the file as a text file that is produced by fcs.

			var oldFirstLine = "\\n";

			try
			{
				string lineInFile;
				while ((lineInFile = tr.ReadLine()) != null)
				{
					oldFirstLine = lineInFile;
				}
			}
			catch (Exception ex)
			{
				Utils.Utils.WriteException(ex);
			}
			finally
			{
				tr.Close();
				tr.Dispose();
			}

			try
			{
				if (!oldFirstLine.Contains("\\n"))
				{
					using (var w = File.AppendText(pi.Replace("file:///", string.Empty)))
					{
						w.Write(Environment.NewLine);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.Utils.WriteException(ex);
			}
		}

		//this method adds a parmitem to a list of parmitems via a hashtable
		//so that we can search easily for any parmitem in any dir
		public void AddToParmItems(ParmItem p)
		{
			try
			{
				var key = Utils.Utils.ConvertParNameToTagName(p.ParXPath, p.ParPath);
				if (!Listofparmitems.ContainsKey(key))
				{
					Listofparmitems.Add(key, p);
				}
				else
				{
					Listofparmitems.Remove(key);
					Listofparmitems.Add(key, p);
				}
			}
			catch (Exception ex)
			{
				Utils.Utils.WriteException(ex);
			}
		}

		//this is used generally after the ParmTree is Initilaized

		public void AddAllNodesToParmTreeItems(ParmTreeItem p)
		{
			try
			{
				foreach (ParmTreeItem pti in p.Children)
				{
					AddToParmTreeItems(pti);

					foreach (ParmItem pt in pti.ParmItems)
					{
						AddToParmItems(pt);
					}


					AddAllNodesToParmTreeItems(pti);
				}
			}
			catch (Exception ex)
			{
				Utils.Utils.WriteException(ex);
			}
		}

		//this method adds a parmitemtree item to a list of parmtreeitems
		//so that we can search easily for any parmitemtree in any dir
		public void AddToParmTreeItems(ParmTreeItem p)
		{
			try
			{
				var key = Utils.Utils.ConvertParNameToTagName(p.ParXPath, p.ParPath);

				if (!Listofparmtreeitems.ContainsKey(key))
				{
					Listofparmtreeitems.Add(key, p);
				}
				else
				{
					Listofparmtreeitems.Remove(key);
					Listofparmtreeitems.Add(key, p);
				}
			}
			catch (Exception ex)
			{
				Utils.Utils.WriteException(ex);
			}
		}

		#endregion

		#region DefNodes

		public string CheckDefNodeExists(XmlNode rootnode, string element)
		{
			string innertext = string.Empty;
			foreach (XmlNode defnode in rootnode)
			{
				if (defnode.Name == element)
				{
					innertext = defnode.InnerXml;
					break;
				}
			}
			return innertext;
		}

		public string CheckDefNodeExists(string xpath, string element)
		{
			string innertext = string.Empty;
			XmlNode defnode = null;
			defnode = DefFile.SelectSingleNode(xpath + "/" + element);
			if (defnode != null)
			{
				innertext = defnode.InnerXml;
			}
			return innertext;
		}

		public void CheckForDefNodes(ParmTreeItem currentRootNode, string currentpath)
		{
			try
			{
				if (DefFile != null)
				{
					var defnode = DefFile.SelectSingleNode(currentRootNode.XPath);
					if (defnode != null)
						foreach (XmlNode node in defnode.ChildNodes)
						{
							if (node.NodeType != XmlNodeType.Comment
								&& node.NodeType != XmlNodeType.Whitespace)
							{
								if (!currentpath.Contains("_x"))
								{
									string currenti0 = Utils.PathParsing.GetI0FromPath(currentRootNode.ParPath);
									ParmItem p = GetParmItemByXPath(currentpath + "/" + node.Name, true, true, currenti0);
									if (p.Name == "NOTFOUND")
									{
										bool use = true;
										if (node.Attributes["Type"] != null && node.Attributes != null && node.Attributes["Type"].InnerText == "EnumDef")
										{
											use = false;
										}
										if (node.Attributes["Usage"] != null && node.Attributes["Usage"].InnerText == "Taste")
										{
											use = false;
										}
										if (use)
										{
											LoadSubChoiceItems(currentRootNode, null, node.Name, false,
											false);
										}
									}
								}
								else
								{
									LoadLiveValuesFromDefFile(currentRootNode, defnode, false);
								}
							}
						}
				}
			}
			catch (Exception ex)
			{
				Utils.Utils.WriteException(ex);
			}
		}

		//This def node event messages is for the farc devices where the messages are the same on
		// all the afb's, so there is no point in replacing the node names all over, rather we
		// load this first to get the list of messages that we expect to see in the def.par file,
		// then improt the other messages from the .fbd file to see which ones actually have a value
		//For the amxdr and npp device.

		public void CheckForEventMessages(
											ParmTreeItem p)
		{
			if (DefFile == null)
			{
				DefFile = new XmlDocument();
			}

			if (p.XPath == null)
			{
				return;
			}

			var fs1 = new FileStream(p.DefPath,
				FileMode.Open,
				FileAccess.Read, FileShare.Read);
			var r = new XmlTextReader(p.DefPath, fs1);

			try
			{
				if (DefFile != null)
				{
					DefFile.XmlResolver = null;
					DefFile.Load(p.DefPath);
					var defnode = DefFile.SelectSingleNode(p.XPath);
					if (defnode != null)
					{
						foreach (XmlNode node in defnode.ChildNodes)
						{
							if (node.Attributes != null
								&& (node.Attributes.Count > 0 && node.Attributes != null)
								&& node.Attributes["Type"] != null && node.Attributes["Type"].InnerText == "EventMessage")
							{
								var pi = new ParmItem();
								foreach (XmlNode n in node.ChildNodes)
								{
									switch (n.Name)
									{
										case "Lr":
											pi.Lr = n.InnerXml;
											pi.Name = LoadNameLR(p.XPath, pi.Lr);
											break;
										case "Ph":
											pi.Ph = n.InnerXml;
											break;
									}
								}
								string eventxpath = p.XPath + "/" + node.Name;
								AddToEventMessages(new EventItem
								{
									Name = pi.Name,
									XPath = eventxpath,
									PathName = PathParsing.ConvertXPathToResultPath(eventxpath, PathParsing.GetI0FromPath(p.ParPath)),
									FullName = GetFullNameFromParmItem(p, pi.Name)
								});
							}
						}
					}
				}
				return;
			}
			catch (Exception ex)
			{
				Utils.Utils.WriteException(ex);
			}
			finally
			{
				fs1.Flush();
				fs1.Close();
				fs1.Dispose();
			}
		}

		#endregion

		#region Check Template

		public bool CheckNodeIfTemplateItem(XmlNode templatenode)
		{
			bool macroitem = false;
			if (templatenode != null
				&& templatenode.ChildNodes != null
				&& templatenode.ChildNodes[0] != null
				&& templatenode.ChildNodes[0].Attributes != null
				&& templatenode.ChildNodes[0].Attributes["Template"] != null
				&& templatenode.ChildNodes[0].Attributes["Template"].InnerText.ToUpper() == "TRUE")
			{
				macroitem = true;
			}
			return macroitem;
		}

		public bool CheckIfTemplateItem(string xpath)
		{
			bool macroitem = false;

			var defnode = DefFile.SelectSingleNode(xpath);
			if (defnode != null
				&& defnode.ChildNodes != null
				&& defnode.ChildNodes[0] != null
				&& defnode.ChildNodes[0].Attributes != null
				&& defnode.ChildNodes[0].Attributes["Template"] != null
				&& defnode.ChildNodes[0].Attributes["Template"].InnerText.ToUpper() == "TRUE")
			{
				macroitem = true;
			}
			return macroitem;
		}

		#endregion

		#region Import and Export

		public void ClearManager()
		{
			DefFile = null;
		}

		//This one converts xpath name to def name - it uses the def value

		public string ConvertNodeName(string name)
		{
			return Regex.Replace(name, @"(_([0-9]*))$", "_x");
		}

		//Converts the def path to a specific PAR Path

		public string ConvertToParXPath(string path, string number)
		{
			return Regex.Replace(path, @"(_x)", "_" + number);
		}

		public void CreateRootExportNode()
		{
			var export = new XmlTextWriter(
				Utils.Utils.GetDevicesMeterConfigurationFolder() +
				"/export/SonicExplorer.par",
				UpperCaseUTF8Encoding.UpperCaseUTF8);

			try
			{
				export.Formatting = Formatting.Indented;
				export.WriteStartDocument();
				export.WriteStartElement("ensuite_transfer");

				var rootFolder = ParmFilePath;

				export.WriteElementString("datatype", "com.midafen.eworkpad.parameterization.DeviceParameterization");
				export.WriteElementString("name", "SonicExplorer_Export_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
				export.WriteElementString("version", "1.1.0.0000");
				export.WriteElementString("timestamp", DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
				export.WriteStartElement("device");
				export.WriteAttributeString("type", "com.midafen.eworkpad.deviceseries.npp.NppDevice");

				var type = MeterPathTypeConfigurations.GetMeterPathTypeConfigurations(Meter.MeterType).
					MeterTypeName;

				export.WriteElementString(
					"serialNumber", "0900-01-00127");

				export.WriteElementString("caption", Meter.Name);
				export.WriteElementString("devicetype", type);
				export.WriteElementString("connectString", Meter.IPAddress);
				export.WriteElementString("detailedDevSeries", "NGQ");
				export.WriteEndElement();

				foreach (
						var destFile in
							Directory.GetFiles(rootFolder, "*.par", SearchOption.AllDirectories))
				{
					try
					{
						var fileName = Path.GetFileNameWithoutExtension(destFile);
						var version = GetParVersionNumberFromMeter(destFile);
						if (version != string.Empty)
						{
							export.WriteStartElement("element");
							export.WriteAttributeString("type", "com.midafen.eworkpad.parameterization.AfbParameterization");
							export.WriteElementString("AfbName", fileName);
							export.WriteElementString("AfbVersion", version);
							export.WriteElementString("valid", "true");
							var ionumber = Regex.Match(destFile, "I0([0-9])").Groups[1].Value;
							var xmlgroupId = string.Empty;
							if (ionumber != "1")
							{
								xmlgroupId = "_I0" + ionumber;
							}
							export.WriteElementString("instanceNumber", ionumber);
							export.WriteElementString("parXml", fileName + xmlgroupId + ".xml");
							export.WriteEndElement();
						}
					}
					catch (Exception ex)
					{
						Utils.Utils.WriteException(ex);
					}
				}

				export.WriteEndElement();
				export.WriteEndDocument();
			}
			catch (Exception ex)
			{
				Utils.Utils.WriteException(ex);
			}
			finally
			{
				export.Flush();
				export.Close();
			}
			return;
		}

		public void ExportParameterFile(string filename, DirectoryInfo di, bool cleanup = true)
		{
			Directory.CreateDirectory(Utils.Utils.GetDevicesMeterConfigurationFolder() + "\\export");

			//After this point the zip folder items are working as expected.

			CreateRootExportNode();

			GroupParFiles(di);

			ZipParFiles(Utils.Utils.GetDevicesMeterConfigurationFolder() + "\\export");

			Utils.Utils.SetFileAttributesNormal(new FileInfo(filename));

			File.Delete(filename);
			File.Move(Utils.Utils.GetDevicesMeterConfigurationFolder() + "\\tempParZip.zip", filename);

			if (Directory.Exists(Utils.Utils.GetDevicesMeterConfigurationFolder() + "\\export"))
			{
				var folder = Utils.Utils.GetDevicesMeterConfigurationFolder() + "\\export";
				Utils.Utils.SetAttributesNormal(new DirectoryInfo(folder));
				Directory.Delete(folder, true); //recursive bit removes zipzip this childsave
			}

			if (Directory.Exists(di.ToString()) && cleanup)
			{
				Utils.Utils.SetAttributesNormal(di);
				Directory.Delete(di.ToString(), true);
			}
		}

		public bool ExportParameters(
									DirectoryInfo di)
		{
			var complete = false;
			var saveFileDialog = new SaveFileDialog
			{
				FileName = string.Empty,
				DefaultExt = ".par",
				Filter = "Par Files (.par)|*.par"
			};

			saveFileDialog.FileName =
				string.Format("{0}_{1}.par", Meter.Name, Utils.Utils.ConvertToFileNameDate(DateTime.Now.ToString(Utils.Utils.Info)));

			saveFileDialog.InitialDirectory = Utils.Utils.GetParameterFolderPath(Meter);
			var result = saveFileDialog.ShowDialog();

			try
			{
				if (result.Value)
				{
					var filename = saveFileDialog.FileName;

					ExportParameterFile(filename, di);

					complete = true;
				}
			}
			catch (Exception ex)
			{
				Utils.Utils.WriteException(ex);
			}
			return complete;
		}

		#endregion

		#region Shared Parameters

		/// <summary>
		/// This methods updates shared parameters of the tree that are maintained in the list of parmitems.
		/// It assumes that the value has changed, and that any value that is changed on another Tree by another user has already changed.
		/// The pi instance passed must have the uniithat belongs to it already.
		/// </summary>
		public List<ParmItem> UpdateSharedParameters(ParmItem updatedpi,
														bool findpath = false,
														int instance = -1)
		{
			var templist = new List<ParmItem>();
			if (updatedpi.SharedParameter &&
				AFBCountByName("MeasAppl") > 1)
			{
				//This is the shared parameter

				//Find out what measurement location each one (except this one) has
				for (var i = 1; i <= 3; i++)
				{
					var location = 1;
					if (Regex.IsMatch(updatedpi.ParPath, @"/?I([0-9][0-9])/?"))
					{
						int.TryParse(Regex.Match(updatedpi.ParPath, @"/?I([0-9][0-9])/?").Groups[1].Value, out location);
					}

					if (instance == -1 || instance == i)
					{
						if (location != i)
						{
							//update

							//Find out what path number corresponds

							var newKey = Utils.Utils.ConvertParNameToTagName(updatedpi.ParXPath, "I0" + i);

							if (Listofparmitems.ContainsKey(newKey))
							{
								var parmItem = Listofparmitems[newKey] as ParmItem;
								if (parmItem != null)
								{
									//Path pair number - link the path number - this could be an invalid
									//index...

									//switch to underscore because they are revealed etc.
									if (newKey.Contains("PathLength") ||
										newKey.Contains("PathAngle") ||
										newKey.Contains("ReceiveDelay") ||
										newKey.Contains("ZeroCross") ||
										newKey.Contains("InvertedSig") ||
										newKey.Contains("DetectThresh") ||
										newKey.Contains("DetectCrit") ||
										newKey.Contains("DetectMethod"))
										{
										var pathname = GetCorrespondingPathNumber(updatedpi, location, i,
										findpath);
										if (pathname != string.Empty)
										{
											var pathKey =
										Utils.Utils.ConvertParNameToTagName(pathname,
											"I0" + i);
											if (Listofparmitems.ContainsKey(pathKey))
											{
												var pipaired = Listofparmitems[pathKey] as ParmItem;
												if (pipaired != null)
												{
													pipaired.NotifyUpdate = false;
													pipaired.Val = updatedpi.Val;
													pipaired.Un = updatedpi.Un;
													pipaired.ValueChanged = true;
													templist.Add(pipaired);
													pipaired.NotifyUpdate = true;
												}
											}
										}

									}
									else if (parmItem.Usage != "Import")
									{
										parmItem.NotifyUpdate = false;
										parmItem.Val = updatedpi.Val;
										parmItem.Un = updatedpi.Un;
										parmItem.ValueChanged = true;
										templist.Add(parmItem);
										parmItem.NotifyUpdate = true;
									}
									else
									{
										parmItem.NotifyUpdate = false;
										parmItem.Dr = updatedpi.Dr;
										parmItem.ValueChanged = true;
										templist.Add(parmItem);
										parmItem.NotifyUpdate = true;
									}
								}
							}

						}
					}
				}
			}

			return templist;
		}

		// of the meter - so either 3 if the meter is a Meter 74, else 1...

		public string GetCorrespondingPathNumber(ParmItem pathpi,
												int pario,
												int i,
												bool findpath = false)
		{
			string rtnstr = string.Empty;

			if (Listofparmitems.ContainsKey(string.Format("MeasAppl$I0{0}$Parameter$General$InstrumentType", pario))
				&& Listofparmitems.ContainsKey(string.Format("MeasAppl$I0{0}$Parameter$General$InstrumentType", i)))
			{
				var pmainmetertype = (ParmItem)Listofparmitems[string.Format("MeasAppl$I0{0}$Parameter$General$InstrumentType", pario)];
				var paltmetertype = (ParmItem)Listofparmitems[string.Format("MeasAppl$I0{0}$Parameter$General$InstrumentType", i)];

				var mainmeter = eMeterType.Meter_Type_68;
				var altmeter = eMeterType.Meter_Type_68;
				LoadParameterEnums(pmainmetertype, "MeasAppl.METERTYPE_T");
				LoadParameterEnums(paltmetertype, "MeasAppl.METERTYPE_T");
				mainmeter = GetEnumNumber(pmainmetertype);
				altmeter = GetEnumNumber(paltmetertype);

				var pairednumber = string.Empty;
				pairednumber = GetParXPathNumber(pathpi);

				if (pairednumber != string.Empty)
				{
					var meterpathtypeconfigurationmain =
						MeterPathTypeConfigurations.GetMeterPathTypeConfigurations(mainmeter);
					var meterpathtypeconfigurationalt =
						MeterPathTypeConfigurations.GetMeterPathTypeConfigurations(altmeter);

					if (mainmeter == eMeterType.Meter_Type_74)
					{
						meterpathtypeconfigurationmain = Utils.Utils.CopyAndAddHiddenPaths(
							meterpathtypeconfigurationmain);
					}
					if (altmeter == eMeterType.Meter_Type_74)
					{
						meterpathtypeconfigurationalt = Utils.Utils.CopyAndAddHiddenPaths(
							meterpathtypeconfigurationalt);
					}

					var hasbeenset = new bool[meterpathtypeconfigurationmain.GetAllPaths().Length];
					var pathlookup = new int[meterpathtypeconfigurationmain.GetAllPaths().Length];

					bool foundmatch = false;
					if (meterpathtypeconfigurationalt.Paths != null)
					{
						foreach (var pcalt in meterpathtypeconfigurationalt.Paths)
						{
							//get the path thats the same in the main
							foreach (var pcmain in meterpathtypeconfigurationmain.Paths)
							{
								if (pcmain.PathType == pcalt.PathType &&
									pcmain.PathDirection == pcalt.PathDirection &&
									pcmain.PathLabel == pcalt.PathLabel &&
									hasbeenset[pcmain.PathNumber] == false)
								{
									pathlookup[pcmain.PathNumber] = pcalt.PathNumber + 1;
									hasbeenset[pcmain.PathNumber] = true;
									foundmatch = true;
									break;
								}
							}
						}
					}

					if (foundmatch)
					{
						//There may not be a match, in which case return nothing;
						if (findpath == false)
						{
							int pnumberint;
							if (int.TryParse(pairednumber, out pnumberint))
							{
								if (pathlookup.Length > pnumberint - 1)
								{
									var newnumber = pathlookup[pnumberint - 1];
									if (newnumber != 0)
									{
										var idx = pathpi.ParXPath.LastIndexOf("_" + pairednumber, StringComparison.Ordinal);
										rtnstr = pathpi.ParXPath.Remove(idx, pairednumber.Length + 1)
											.Insert(idx, string.Format("_{0}", newnumber));
									}
								}
							}
						}
						else
						{
							int pnumberint;
							if (int.TryParse(pairednumber, out pnumberint))
							{
								for (var i2 = 0; i2 < pathlookup.Length; i2++)
								{
									if (pathlookup[i2] == pnumberint)
									{
										var idx = pathpi.ParXPath.LastIndexOf("_" + pairednumber, StringComparison.Ordinal);
										rtnstr = pathpi.ParXPath.Remove(idx, pairednumber.Length + 1)
											.Insert(idx, string.Format("_{0}", i2 + 1));
									}
								}
							}
						}
					}
				}
			}

			return rtnstr;
		}

		public static eMeterType GetEnumNumber(
												ParmItem pmainmetertype)
		{
			var metertype = eMeterType.Meter_Type_68;

			foreach (var pe in pmainmetertype.ParameterEnum)
			{
				if (pmainmetertype.Val == pe.EnumNumberString ||
					pmainmetertype.Val == pe.EnumVal ||
					pmainmetertype.Val == pe.TranslatedEnumVal)
				{
					metertype = (eMeterType)pe.EnumNumber;
					break;
				}
			}

			return metertype;
		}

		// get the number of the path - so for Path
		// - we get "_3"

		//then we seach the template xml path link to see what the actual
		//path number would be for a different meter type
		//this could be an incorrect match.
		private string GetParXPathNumber(ParmItem pi)
		{
			string rtnstr = string.Empty;

			//So what is the number at this

			//Examples
			//MeasAppl$Meter_1$Parameter$Path$Pair$_2$PathName

			//Template
			//MeasAppl/Meter_x/Parameter/Path/Pair/Path/PathLink

			var re = new Regex(@".*_([0-9]+)");

			if (re.IsMatch(pi.ParXPath))
			{
				rtnstr = re.Match(pi.ParXPath).Groups[1].Value;
			}
			return rtnstr;
		}

		public void LoadParameterEnums(ParmItem pi, string enumname)
		{
			if (pi.ParameterEnum != null &&
				pi.ParameterEnum.Count == 0 &&
				ParameterEnums.ContainsKey(enumname))
			{
				pi.ParameterEnum = ParameterEnums[enumname];
			}
		}

		public void SetupPairedPath(ParmItem pi)
		{
			var i0number = Utils.PathParsing.GetI0FromPath(pi.ParPath);
			var inumber = Utils.PathParsing.GetI0NumberFromPath(i0number);

			var pc = GetPathConfiguration(pi);

			var newkeypath = "MeasAppl$" + i0number + "$Parameter$PathPairs$PathsPaired";

			if (Listofparmtreeitems.ContainsKey(newkeypath))
			{
				foreach (var pairedpi in ((ParmTreeItem)Listofparmtreeitems[newkeypath]).ParmItems)
				{
					//PathPaired_x

					var pnumber = Utils.PathParsing.GetTemplateNumber(pairedpi.ParXPath);

					var valtoset = Utils.ParameterValues.No;

					if (pc.Paths.Count >= pnumber)
					{
						if (pc.Paths[pnumber - 1].PairedPath >= 0)
						{
							valtoset = Utils.ParameterValues.Yes;
						}
					}
					if (pairedpi.Val != valtoset)
					{
						pairedpi.Val = valtoset;
						pairedpi.ValueChanged = true;
					}
				}
			}
		}

		private PathConfigurations GetPathConfiguration(ParmItem pi)
		{
			PathConfigurations mp = null;

			var i0number = Utils.PathParsing.GetI0FromPath(pi.ParPath);

			var inumber = Utils.PathParsing.GetI0NumberFromPath(i0number);

			//need to get the meter type of the instrument.
			var newkeypath = "MeasAppl$" + i0number + "$Parameter$PathPairs$PathsPaired";

			var newkeyinstrumenttype = "MeasAppl$" + i0number + "$Parameter$General$InstrumentType";

			if (Listofparmtreeitems.Contains(newkeypath))
			{
				var piinstrumenttype = (ParmItem)Listofparmitems[newkeyinstrumenttype];
				LoadParameterEnums(piinstrumenttype, "MeasAppl.METERTYPE_T");
				mp =
					MeterPathTypeConfigurations.GetMeterPathTypeConfigurations(
					GetEnumNumber(piinstrumenttype));
			}
			return mp;
		}

		#endregion
	}
}
