using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using System.Data;
using System.Collections;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Windows.Threading;
using PrireRia.Utils;
using PrireRia.Meters;
using Path = System.IO.Path;

namespace PrireRia.Parm
{
	public partial class ParmTreeManager
	{
		/// <summary>
		/// This function will create the parameter tree nodes.
		/// </summary>
		/// <param name="root">All of the parmitems</param>
		/// <param name="importworker">Worker used to report progress</param>
		/// <param name="startvalue">Progress value at the start</param>
		/// <param name="endvalue">Progress value at the end</param>
		private void CreateAllParmTreeNodes(List<ParmItem> root, BackgroundWorker importworker = null, int startvalue = 50, int endvalue = 90)
        {
			try
			{
                int scalevalue = endvalue - startvalue;
                decimal increment = 0;
                if (root.Count > 0)
                {
                    increment = Convert.ToDecimal(scalevalue) / Convert.ToDecimal(root.Count * 2);
                }
                decimal currentvalue = Convert.ToDecimal(startvalue);
                IEnumerable<String> distinctPar = root.Where(d => d != null).Select(d => d.ParPath).Distinct();
                foreach(string distinctParPath in distinctPar)
                {
                    XmlDocument doc = new XmlDocument();
                    string parpath = distinctParPath;
                    if (File.Exists(parpath) && !parpath.Contains("UnitService"))
                    {
                        //First get all of the ParmItem for a parpath
                        using (FileStream fsread = new FileStream(parpath, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(parpath, fsread);
                            doc.Load(reader);

                            string currentpath = distinctParPath;

                            List<ParmItem> pars = new List<ParmItem>();
                            foreach (ParmItem pi in root)
                            {
                                if (pi != null && pi.ParPath == currentpath)
                                {
                                    pars.Add(pi);
                                }
                            }

                            string defpath = pars[0].DefPath;
                            using (FileStream fs = new FileStream(defpath, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                System.Xml.XmlTextReader defreader = new System.Xml.XmlTextReader(defpath, fs);
                                DefFile.Load(defreader);
                            }

                            //Loop through all of the parmitems we found for this parpath
                            foreach (ParmItem pi in pars)
                            {
                                //If the ParmItem is not null, create the XPath and add it to the ParmItem
                                if (pi != null)
                                {
                                    CreateParmTreeNodes2(doc, pi);

                                    //This is the first liveparmitem in the Xmldocument, the liveparmpath must be added to the
                                    //parent parmtreeitem
                                    if (NextXMLElementLive(pi, pi.XPath))
                                    {
                                        AddLiveValuePath(pi.Parent, doc);
                                    }
                                }
                                if (importworker != null)
                                {
                                    currentvalue += increment;
                                    importworker.ReportProgress(Convert.ToInt32(currentvalue), String.Empty);
                                }
                            }
                        }

                        //Save the CreateParmTreenodes2 File
                        try
                        {
                            AddEndOfLineCharacters(parpath);
                        }
                        catch (Exception ex)
                        {
                            Utils.Utils.WriteException(ex, String.Empty);
                        }

                        using (TextWriter tw = new StreamWriter(parpath, false, UpperCaseUTF8Encoding.UpperCaseUTF8))
                        {
                            doc.Save(tw);
                        }
                    }
                }
			}
			catch (Exception ex)
			{
                Utils.Utils.WriteException(ex, String.Empty);
			}
		}

		/// <summary>
		/// This function will verify all of the result items to ensure that they actually exist
		/// if they do not, they are removed from the device.
		/// </summary>
		/// <param name="di">Location of all of the parameter files.</param>
		private void VerifyResultItems(DirectoryInfo di)
		{
            //The same xpath can be in multiple files need to get only the files that have the xpath in it.
            List<string> uniquesParXpath = GetUniqueResultItemPaths();

			//Loops through all of the xpaths
            foreach(string uniqueparxpath in uniquesParXpath)
            {
				try
				{
					//Get all of the resultitems that have this xpath
					List<ResultItem> templist = GetResultItemsByRootNode(uniqueparxpath);

					//Get the file that has result items
					string tempparpath = di + "\\" + uniqueparxpath + "\\I01\\" + uniqueparxpath + ".par";

					XmlDocument doc = new XmlDocument();
					
					//Open the file
					if (File.Exists(tempparpath))
					{
						using (FileStream fsread = new FileStream(tempparpath, FileMode.Open, FileAccess.Read, FileShare.Read))
						{
							XmlTextReader reader = new XmlTextReader(tempparpath, fsread);
							doc.Load(reader);

							//Go through each resultitem and check to see if the resultitem parxpath or xpath exists in the file
							foreach (ResultItem ri in templist)
							{
								if (ri.ParXPath != String.Empty)
								{
									if (ri.ParXPath.Contains('/'))
									{
										string ns = ri.ParXPath.Replace("//", "/");
										ns = ns.Remove(ns.LastIndexOf('/'));
										ns = Utils.Utils.ConvertParNameToTagName(ns, tempparpath);

										if (IsParentChoiceEnabled(ns))
										{
											ParmTreeItem pti = (ParmTreeItem)Listofparmtreeitems[ns];
											if (pti != null)
											{
												MakeXPath(doc, doc, ri.ParXPath, String.Empty, true, pti.ParPath);
											}
										}
									}
								}
								else if (ri.XPath != String.Empty && ri.XPath.Contains('/'))
								{
                                    //The resultitem has an xpath format instead of a parxpath format
									string ns = ri.XPath.Replace("//", "/");
									ns = ns.Remove(ns.LastIndexOf('/'));
									ns = Utils.Utils.ConvertParNameToTagName(ns, tempparpath);
                                    if (IsParentChoiceEnabled(ns))
                                    {
                                        //Retrieve the parmTreeItem for the ParentChoice parent node
                                        ParmTreeItem pti = (ParmTreeItem)Listofparmtreeitems[ns];
                                        //Create the XPath entry
                                        if (pti != null)
                                        {
                                            MakeXPath(doc, doc, ri.XPath, String.Empty, true, pti.ParPath);
                                        }
                                    }
								}
							}
						}

						//Save the Verify Result Items File
						using (TextWriter tw = new StreamWriter(tempparpath, false, UpperCaseUTF8Encoding.UpperCaseUTF8))
						{
							doc.Save(tw);
						}
					}
				}
				catch (Exception ex)
				{
					Utils.Utils.WriteException(ex, String.Empty);
				}
			}
		}

		/// <summary>
		/// This function will ensure that all tree nodes are created and if they are not
		/// they create them and add them to the Xml file 
		/// </summary>
		/// <param name="di">Location of the parameter folder</param>
		private void CreateEmptyParmTreeItems(DirectoryInfo di)
		{
			//Get all of the parmtreeitems in a list
			List<ParmTreeItem> ptis = new List<ParmTreeItem>();
			List<String> exceptions = new List<string>();
			exceptions.Add("Users");
			exceptions.Add("UnitService");
			ptis = GetAllParmTreeItems(ptis, Root, string.Empty, exceptions);

			//Loop through all of the parmtreeitems
			foreach (ParmTreeItem pti in ptis)
			{
				//An empty par file contains no parmitems or children (it is a main folder)
				if (pti.Children.Count == 0 && pti.ParmItems.Count == 0)
				{
					bool mainfolder = false;

					//Only go through and check to see if this is a main folder
					foreach (Object o in pti.Parent.Children)
					{
						if ((ParmTreeItem)o == pti)
						{
							mainfolder = true;
							break;
						}
					}

					//We are in a main folder
					if (mainfolder)
					{
						XmlDocument doc = new XmlDocument();
						//Get the location of the AFB directory in the path
						int index = Utils.Utils.GetIndexOfAFBDirectory(pti.ParPath);

						//This is the path of the parfile containing the empty parameters
						String path = di + pti.ParPath.Remove(0, index).Replace('/', '\\');

						try
						{
							//If the parameter exists
							using (FileStream fsread = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
							{
								System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(path, fsread);
								//Load the par file
								doc.Load(reader);

								OrderOfNodes(pti, false, false);

								MakeXPath(doc, doc, pti.ParXPath, String.Empty, false, pti.ParPath);
							}

							//Save the changes
							using (TextWriter tw = new StreamWriter(path, false, UpperCaseUTF8Encoding.UpperCaseUTF8))
							{
								doc.Save(tw);
							}
						}
						catch (Exception ex)
						{
                            Utils.Utils.WriteException(ex, String.Empty);
						}
					}
				}
			}
		}

		/// <summary>
		/// This function will ensure that all tree nodes are created and if they are not
		/// they create them and add them to the Xml file 
		/// </summary>
		/// <param name="di">Location of the parameter folder</param>
		private void CreateAllUnusedTreeNodes(DirectoryInfo di)
		{
			//Get all of the parmtreeitems in a list
			List<ParmTreeItem> ptis = new List<ParmTreeItem>();
			List<String> exceptions = new List<string>();
            exceptions.Add("Users");
            exceptions.Add("UnitService");
			GetAllParmTreeItems(ptis, Root, "Off", exceptions);

			foreach (ParmTreeItem pti in ptis)
			{
				//Only handle items whose parent has at most one child
				if (pti.Parent.Children.Count <= 1)
				{
					XmlDocument doc = new XmlDocument();
					//Get the location of the AFB directory in the path
					int index = Utils.Utils.GetIndexOfAFBDirectory(pti.ParPath);

					//This is the path of the parfile containing the empty parameters
					String path = di + pti.ParPath.Remove(0, index).Replace('/', '\\');

					try
					{
						//If the parameter exists
						using (FileStream fsread = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
						{
							System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(path, fsread);
							//Load the par file
							doc.Load(reader);

							OrderOfNodes(pti, false, false);

							MakeXPath(doc, doc, pti.ParXPath, String.Empty, false, pti.ParPath);
						}

						//Save the changes
						using (TextWriter tw = new StreamWriter(path, false, UpperCaseUTF8Encoding.UpperCaseUTF8))
						{
							doc.Save(tw);
						}
					}
					catch (Exception ex)
					{
                        Utils.Utils.WriteException(ex, String.Empty);
					}
				}
			}
		}

		/// <summary>
		/// This function will create the parameter tree nodes.
		/// </summary>
		/// <param name="doc">Current Xml file</param>
		/// <param name="pi">Master parmitem</param>
		private void CreateParmTreeNodes2(XmlDocument doc, ParmItem pi)
		{
			//This bool, indicates if any of the main parameters have been created 
			//for example this has a private variable
			bool val = false;

			//Import liveparmitems do not have a value, only a variable in the
			//def par file
			if ((pi.Usage == "Import" && pi.At.Contains("VAR")) || pi.Usage != "Import")
			{
				MakeXPath(doc, doc, pi.ParXPath + "/Val", String.Empty, false, pi.ParPath);
				val = true;
			}

			if (pi.Un != String.Empty && pi.WriteUn && pi.Usage != "Import")
			{
				MakeXPath(doc, doc, pi.ParXPath + "/Un", String.Empty, false, pi.ParPath);
				val = true;
			}

			if (pi.Dr != String.Empty)
			{
				MakeXPath(doc, doc, pi.ParXPath + "/Dr", String.Empty, false, pi.ParPath);
				val = true;
			}

			if (pi.St != String.Empty)
			{
				MakeXPath(doc, doc, pi.ParXPath + "/St", String.Empty, false, pi.ParPath);
				val = true;
			}

			if (pi.At != String.Empty)
			{
				MakeXPath(doc, doc, pi.ParXPath + "/At", String.Empty, false, pi.ParPath);
				val = true;
			}
			
			//Imports tend to have no Val tags because it is all private variables so create it
			//because we need something to populate in the xml file
            if (!val && pi.Usage == "Import")
            {
                MakeXPath(doc, doc, pi.ParXPath, String.Empty, false, pi.ParPath);
            }
		}

		/// <summary>
		/// This function will delete all of the paremeters that no longer exist
		/// </summary>
		/// <param name="x">Current Xml Element</param>
		/// <param name="name">Concatenated name of the element</param>
		/// <param name="io">Instance number</param>
		private void DeletePar(XmlNode x, string name, string io)
		{
			List<XmlNode> nodes_to_remove = new List<XmlNode>();

			foreach (XmlNode node in x.ChildNodes)
			{
				//Parameter full name
				string fullname = name + "/" + node.Name;
				//If we are not at a value Xml Element (Val,Un,Dr)
				if (node.Name != "Val" && node.Name != "Un" && node.Name != "Dr")
				{
					//Parameter name without the Val/Un/Dr
					string fullname_without_suffix = fullname;
					if (node.Name == "Dr")
					{
						fullname_without_suffix = name;
					}
					//Find the parmitem by falsexpath = full name
					//This should not return a null unless we are deleting something that has been modified
					ParmItem current = GetParmItemByXPath(fullname_without_suffix, false, false, io);

					ParmTreeItem unused = new ParmTreeItem();
					if (name.Contains('/'))
					{
						//If this was not a null pti, then this is a part of a parmmastergroup, and we need to handle 
						//the unused paths a little different
						unused = GetParmTreeItemByXPath(name, true, "I01");
						foreach (ParmTreeItem pt in unused.Children)
						{
							if (pt.Name == "Unused")
							{
								current.Name = "NOTFOUND";
							}
						}
					}
					//Get the Parent ParmTreeItem
					ParmTreeItem unusedtree = (ParmTreeItem)Listofparmtreeitems[Utils.Utils.ConvertParNameToTagName(fullname_without_suffix, io)];
					//Make sure that the parent ParmTreeItem is not orphaned.
					if (unusedtree != null && unusedtree.Parent != null && !unusedtree.Parent.Children.Contains(unusedtree))
					{
						unusedtree = null;
					}

					//Get the Parent ParmItem
					ParmItem cur2 = (ParmItem)Listofparmitems[Utils.Utils.ConvertParNameToTagName(fullname_without_suffix, io)];


					//if name = NOTFOUND, this means that this par file tag is not recognized in the definition file
					//and this is not an unused item
					//and this is not a livevalue item
					if (current.Name == "NOTFOUND" && !fullname.Contains("Unused") && unusedtree == null && cur2 == null)
					{
						bool remove = true;

						foreach(EventItem eventitem in EventMessages)
						{
							//If this is a message component, do not remove
							if(eventitem.NodeName == node.Name)
							{
								remove = false;
								break;
							}
						}
						if(remove)
						{
							foreach(EventItem eventitem in EventSignals)
							{
								//If this is an evnetsignal component, do not remove
								if(eventitem.NodeName == node.Name)
								{
									remove = false;
									break;
								}
							}
						}
                        if (remove)
                        {
                            foreach (ResultItem ri in ResultItems.Values)
                            {
                                //If this is a result item component, do not remove
                                if (ri.NodeName == node.Name)
                                {
                                    remove = false;
                                    break;
                                }
                            }
                        }
						//if remove, add to the remove list.
						if(remove)
						{
							nodes_to_remove.Add(node);
						}
					}
					//Unused code
					else if (fullname.Contains("Unused"))
					{
                        //All unused items need to have a dr value of off, otherwise they are to be removed.
                        if (unused.DefaultValue != "OFF")
                        {
                            nodes_to_remove.Add(node);
                        }
					}
					else
					{
						//This is the recursive call if this node has child nodes
						if (node.HasChildNodes)
						{	
							DeletePar(node, fullname, io);
						}
					}
				}
                //An unwritable unit does not get written to the file. If one is found in the file, remove it
                if(!GetParmItemByXPath(fullname, false, false, io).WriteUn && fullname.EndsWith("/Un"))
                {
                    nodes_to_remove.Add(node);
                }
			}

			//Removes all children that are to be removed.
			foreach (XmlNode node in nodes_to_remove)
			{
				x.RemoveChild(node);
			}
		}

		/// <summary>
		/// This function generates a unique list of the parxpaths in the Result Items
		/// </summary>
		/// <returns>A unique list of parmpaths to look for</returns>
		private List<string> GetUniqueResultItemPaths()
		{
			List<String> retlist = new List<string>();

			//Get all of the result items
			foreach (ResultItem ri in ResultItems.Values)
			{
				//Get the Parent xpath
				int slash = ri.XPath.IndexOf('/');
				ri.RootNode = slash >= 0 ? ri.XPath.Remove(slash) : ri.XPath;

                ri.DisplayRootNode = LoadNameLR(ri.RootNode, ri.RootNode);
				//Add it to the list if it is unique
				if (!retlist.Contains(ri.RootNode))
				{
					retlist.Add(ri.RootNode);
				}
			}

			return retlist;
		}

		/// <summary>
		/// This function retrieves all of the resultitems that have a given xpath
		/// </summary>
		/// <param name="rootnode">Root node of the resultitems that we want</param>
		/// <returns>List of resultitems</returns>
		private List<ResultItem> GetResultItemsByRootNode(string rootnode)
		{
			List<ResultItem> retlist = new List<ResultItem>();

			//Retrieves all of the ResultItems that have a given xpath
			foreach (ResultItem ri in ResultItems.Values)
			{
				if (ri.RootNode == rootnode)
				{
					retlist.Add(ri);
				}
			}

			return retlist;
		}

		/// <summary>
		/// This function will ensure that all of the result items have the correct parent roots
		/// </summary>
		/// <param name="di">Path to the parmfiles</param>
		private void VerifyResultParents(DirectoryInfo di)
		{
			List<String> delete_items = new List<string>();
			foreach (KeyValuePair<String, ResultItem> kvp in ResultItems)
			{
				if (!CheckParents(kvp.Value))
				{
					delete_items.Add(kvp.Key);
				}
			}

			foreach (String itemname in delete_items)
			{
				ResultItems.Remove(itemname);
			}
		}

		/// <summary>
		/// This function determines if the result item has the correct parents
		/// </summary>
		/// <param name="ri">Current Result Item</param>
		/// <returns>Result of the check</returns>
		private bool CheckParents(ResultItem ri)
		{
			bool ret = false;
			//Convert the xpath to a dot format
			//Single = MasterGroup1/Single
			string t = ri.ParXPath;
			t = PathParsing.ConvertXPathToResultPath(t, ri.Instance);

			t = t.Remove(t.LastIndexOf('.'));

			bool check = true;

			while (check)
			{
				if (t.EndsWith(".Output") || t.EndsWith(".Input") || t.EndsWith("I01") || t.EndsWith("I02") || t.EndsWith("I03"))
				{
					check = false;
					ret = true;
				}
				else if (Listofparmtreeitems.ContainsKey(t) && !t.EndsWith("Output"))
				{
					check = true;
					ret = true;
				}
				else
				{
					check = false;
				}

				t = t.Remove(t.LastIndexOf('.'));
			}

			return ret;
		}

		/// <summary>
		/// This function deletes all of the parameters that are no longer used
		/// </summary>
		/// <param name="di">Location of the parameters</param>
		private void DeleteParNodes(DirectoryInfo di)
		{
			foreach (ParmTreeItem child in Root)
			{
				XmlDocument doc = new XmlDocument();
				//Get the location of the AFB directory in the path
				int index = Utils.Utils.GetIndexOfAFBDirectory(child.ParPath);
                if (child.ParPath != String.Empty && !child.ParPath.Contains("UnitService"))
				{
					String path = di + child.ParPath.Remove(0, index).Replace('/', '\\');
	
					using (FileStream fsread = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						string io = PathParsing.GetI0FromPath(path);

						System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(path, fsread);
						doc.Load(reader);
		
						XmlNode currentnode;
						string add = String.Empty;
						
						//Measurement tools
						if (child.XPath.Contains("DensVisc") || child.XPath.Contains("MeasTools"))
						{
							//Get all of the PP_Element_n n{0,31}
							//PP is seperated by another tag aside from the parameter tag
							//Get all of the XmlNodes with a <PP> tag
							XmlNodeList xn = doc.GetElementsByTagName("PP");
							if (xn.Count != 0)
							{
								currentnode = xn[0];
								add = child.XPath + "/";
							}
							else
							{
								currentnode = doc;
							}
	
							//Generate a list of nodes to remove
							List<XmlNode> pars_to_remove = new List<XmlNode>();
							foreach (XmlNode node in currentnode.ChildNodes)
							{
								string extra = String.Empty;
								if (currentnode.Name != String.Empty && currentnode.Name != "#document")
								{
									extra = currentnode.Name + "/";
								}
								string instanceNumber = PathParsing.GetI0FromPath(child.ParPath);
								string tagName = Utils.Utils.ConvertParNameToTagName(add + extra + node.Name, instanceNumber);
								if (!Listofparmtreeitems.ContainsKey(tagName))
								{
									DeletePar(node, add + extra + node.Name, io);
									pars_to_remove.Add(node);
								}
							}
							for (int i = 0; i < pars_to_remove.Count; i++)
							{
								currentnode.RemoveChild(pars_to_remove[i]);
							}
						}
						//normal parameters
						add = String.Empty;
	
						//Get the "Parameter" tags if there are any
						XmlNodeList xParameters = doc.GetElementsByTagName("Parameter");
						if (xParameters.Count != 0)
						{
							currentnode = xParameters[0];
							add = child.XPath + "/";
						}
						else
						{
							currentnode = doc;
						}
	
						//Recursively go through all of the tags in the par file
						//comparing them to the tags in the lists to see if they exist.
						foreach (XmlNode node in currentnode.ChildNodes)
						{
							string extra = String.Empty;
							if (currentnode.Name != String.Empty && currentnode.Name != "#document")
							{
								extra = currentnode.Name + "/";
							}
							DeletePar(node, add + extra + node.Name, io);
						}
					}

					AddEndOfLineCharacters(path);

					using (TextWriter tw = new StreamWriter(path, false, UpperCaseUTF8Encoding.UpperCaseUTF8))
					{
						doc.Save(tw);
					}
				}
			}
		}

		/// <summary>
		/// This function builds the full name of a parameter.  It does this by recursively
		/// going up the definition file until there are no more parents.  
		/// </summary>
		/// <param name="baseNode">Basenode of the Element (Tag) in the Par file</param>
		/// <param name="rootNameNode">Root name used to look up the labels</param>
		/// <param name="baseName">Basename</param>
		/// <param name="parxpath">The parameters path based off of a parpath (MasterParGroup/MasterPar/Element)</param>
		/// <returns></returns>
		private string GetFullName(XmlNode baseNode, string rootNameNode, string baseName, string parxpath)
		{
			//The full name of the parameter
			string fullname = baseName;

			//The next node we are going to look at.
			XmlNode currentnode = baseNode.ParentNode;
			
			//Get rid of the Last part of the xpath
			//Now (MasterParGroup/MasterPar)
			int beg = parxpath.LastIndexOf('/');
			if (beg != -1)
			{
				parxpath = parxpath.Remove(beg);
			}
			
			bool loop = true;
			
			//Find out if we should be looping or not.
			if (currentnode == null)
			{
				loop = false;
			}

			//Recursively go through the xml nodes building the name.
			while (loop)
			{
				//Start loop
				//currentnode = Element_0

				//Default to nodename, but prefer labelref if we can get it.
				string tname = currentnode.Name;
				if (currentnode.Attributes != null && currentnode.Attributes["LabelRef"] != null)
				{
					tname = currentnode.Attributes["LabelRef"].InnerText;
				}

				string ln = LoadNameLR(rootNameNode, tname);

				if (parxpath != string.Empty)
				{
					Regex rx = new Regex(@"{([a-z]*[/.]*[_]*[A-Z]*[0-9]*)*}");

					if (rx.IsMatch(ln))
					{
						Regex pnumbers = new Regex(@"[0-9]+$");
						Match match = pnumbers.Match(parxpath);
						
						string parnum = "0";

						if(match.Success)
						{
							parnum = match.Groups[0].Value; 
						}

						ln = rx.Replace(ln, parnum, 1);
					}
				}

				if (ln != string.Empty)
				{
					fullname = ln + "." + fullname;
				}

				//Go up one level
				//currentnode = Params_0/Element_0
				if (currentnode.ParentNode.ParentNode != null)
				{
					currentnode = currentnode.ParentNode;
				}
				else
				{
					loop = false;
				}

				//Get rid of the Last part of the xpath
				//Now (MasterParGroup)
				beg = parxpath.LastIndexOf('/');
				if (beg != -1)
				{
					parxpath = parxpath.Remove(beg);
				}
			}
			return fullname;
		}

		/// <summary>
		/// This function reads the first par file in the given folder. 
		/// The function returns a hash table mapping the links between the 
		/// bridged functions (grouped masterpars).
		/// </summary>
		/// <param name="foldername">Folder of the afb whoes links we are trying to locate</param>
		/// <returns></returns>
		private Hashtable GetParNameRelationship(string foldername)
		{
			//Create the hashtable
			Hashtable table = new Hashtable();

			//Get the Xml file to parse
			XmlDocument doc = new XmlDocument();

			string[] files = Directory.GetFiles(Utils.Utils.GetDevicesMeterConfigurationFolder(this.Meter.Name) + @"\" + foldername, "*.par", SearchOption.TopDirectoryOnly);
			if (files.Length != 0)
			{
				FileStream fsread = new FileStream(files[0], FileMode.Open, FileAccess.Read, FileShare.Read);
				try
				{
					XmlTextReader reader = new XmlTextReader(files[0], fsread);
					doc.Load(reader);

					//Get the LinkTable Xml tag
					XmlNode linktable = doc["ensuite_transfer"];

					//Check to make sure it is not null
					if (linktable != null)
					{
						//Then, get all of the children nodes
						XmlNodeList xlist = linktable.ChildNodes;

						//Loop through all of the children nodes, building the hashtable
						//At the end, the function will return the hash table that contains
						//All of the links between the elements
						try
						{
							foreach (XmlNode t in xlist)
							{
								if (t.Name.ToUpper() == "ELEMENT")
								{
									string afbname = String.Empty;
									string afbversion = String.Empty;
									string parxml = String.Empty;
									string instanceNumber = String.Empty;
									string displayname = String.Empty;

									foreach (XmlNode t2 in t.ChildNodes)
									{

										//<AFBName>InstCatInfoIss</AFBName>
										if (t2.Name.ToUpper() == "AFBNAME")
										{
											afbname = t2.InnerXml;
										}

										//<AFBVersion>3.00.1005.0010</AFBVersion>
										if (t2.Name.ToUpper() == "AFBVERSION")
										{
											afbversion = t2.InnerXml;
										}

										//<ParXml>Ln/Value</ParXml>
										if (t2.Name.ToUpper() == "PARXML")
										{
											parxml = t2.InnerXml;
										}

										//<InstanceNumber>1</InstanceNumber>
										if (t2.Name.ToUpper() == "INSTANCENUMBER")
										{
											instanceNumber = t2.InnerXml;
										}

										if (t2.Name.ToUpper() == "DISPLAYNAME")
										{
											displayname = t2.InnerXml;
										}
										//Continue looking till we find them all 
									}

									if (displayname == String.Empty)
									{
										if (afbname != String.Empty && afbversion != String.Empty)
										{
											AFBFile afbfile = new AFBFile();
											afbfile.Name = afbname;
											afbfile.Version = afbversion;
											afbfile.AFBSFBPath = "AFB";

											//Four directory structure
											if (foldername.Contains(@"\"))
											{
												afbfile.Path = Utils.Utils.GetDevicesMeterConfigurationFolder(this.Meter.Name) + @"\" + foldername.Remove(foldername.IndexOf(@"\"));
											}
											else
											{
												afbfile.Path = Utils.Utils.GetDevicesMeterConfigurationFolder(this.Meter.Name) + @"\" + foldername;
											}
											if (instanceNumber == "1")
											{
												AFBs.Add(afbfile);
											}
										}

										//Add the data to the hash table, keeping the first link for a path
										if (table.ContainsKey(parxml))
										{
											continue;
										}
										if (instanceNumber == "1")
										{
											table.Add(parxml, afbname);
										}
										else
										{
											table.Add(parxml, afbname + "_I0" + instanceNumber);
										}
									}
								}
							}
						}
						catch (Exception ex)
						{
						    Utils.Utils.WriteException(ex, String.Empty);
						}

                    }
				}
				catch (Exception ex)
				{
                    Utils.Utils.WriteException(ex, String.Empty);
                }
				finally
				{
					fsread.Flush();
					fsread.Close();
					fsread.Dispose();
				}
			}
			return table;
		}

		/// <summary>
		/// Loads an attribute for a current xml node
		/// </summary>
		/// <param name="currentNode">This is the current xmlnode</param>
		/// <param name="attribute">Name of attribute</param>
		/// <returns>Attribute data</returns>
		private string LoadNodeAttribute(XmlNode currentNode, string attribute)
		{
			string data = String.Empty;
			if (currentNode != null && currentNode.Attributes != null && currentNode.Attributes[attribute] != null)
			{
				data = currentNode.Attributes[attribute].Value;
			}
			return data;
		}

		/// <summary>
		/// This function will get an attribute located at an xpath
		/// </summary>
		/// <param name="xpath">Xpath to the node containing the attribute</param>
		/// <param name="attribute">Name of the attribute to retrieve</param>
		/// <returns>The data of the attribute</returns>
		private string LoadAttribute(string xpath, string attribute)
		{
			string data = String.Empty;
			XmlNode child = DefFile.SelectSingleNode(xpath);
			if (child != null && child.Attributes != null && child.Attributes[attribute] != null)
			{
				data = child.Attributes[attribute].InnerText;
			}
			return data;
		}

		/// <summary>
		/// This function will load all of the units for this run that are proper.
		/// </summary>
		private void LoadDefPar()
		{
			XmlDocument temp = new XmlDocument();

			string unitservicepath = this.ParmFilePath + @"\UnitService\I01\UnitService.par";
			bool loadunits = false;

			if (File.Exists(unitservicepath))
			{
				temp.Load(unitservicepath);
				XPathNodeIterator xNav = temp.CreateNavigator().SelectChildren("UnitService", string.Empty);

				xNav.MoveNext();

				if (xNav.Current != null)
				{
					XPathNodeIterator xChild = xNav.Current.SelectChildren("DUnit_s", string.Empty);

					xChild.MoveNext();

					if (xChild.Current != null && xChild.Current.Name == "DUnit_s")
					{
						XPathNodeIterator xChild2 = xChild.Current.SelectChildren(XPathNodeType.Element);

						while (xChild2.MoveNext())
						{
							if (xChild2.Current != null)
							{
								XPathNavigator t = xChild2.Current.SelectSingleNode("phyClass/Val");

								if (t != null)
								{
									string k = t.Value;

									XPathNavigator v = xChild2.Current.SelectSingleNode("phyUnit/Val");

									if (v != null)
									{
										string d = v.Value;

										if (unitdefvalues.ContainsKey(k))
										{
											unitdefvalues[k] = d;
											loadunits = true;
										}
										else
										{
											unitdefvalues.Add(k, d);
											loadunits = true;
										}
									}
								}
							}
						}
					}

					xChild = xNav.Current.SelectChildren("DUnits", string.Empty);

					xChild.MoveNext();

					if (xChild.Current != null && xChild.Current.Name == "DUnits")
					{
						XPathNodeIterator xChild2 = xChild.Current.SelectChildren(XPathNodeType.Element);

						while (xChild2.MoveNext())
						{
							if (xChild2.Current != null)
							{
								string k = xChild2.Current.Name;
								string v = xChild2.Current.Value;

								if (unitdefvalues.ContainsKey(k))
								{
									unitdefvalues[k] = v;
									loadunits = true;
								}
								else
								{
									unitdefvalues.Add(k, v);
									loadunits = true;
								}
							}
						}
					}
				}
			}

			//No new units found, we need to parse the MeasAppl.par file
			//to get the measurement system
			if (!loadunits)
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(this.ParmFilePath + @"\MeasAppl\I01\MeasAppl.par");

				double vosllimit = Convert.ToDouble(doc.DocumentElement.SelectSingleNode("Parameter/VParameter/VoSLowLimit/Val").InnerText);
				if (vosllimit < 600)
				{
					Utils.Utils.SetDefaultUnitClass(Meter, unitdefvalues, Utils.Utils.EUnit.METRIC);
				}
				else
				{
					Utils.Utils.SetDefaultUnitClass(Meter, unitdefvalues, Utils.Utils.EUnit.IMPERIAL);
				}
			}
		}

		/// <summary>
		/// This function will load all of the default units for the meter
		/// </summary>
		private void LoadDefUnits()
		{
			XmlDocument temp = new XmlDocument();

			string defunits = this.ParmFilePath + @"\UnitService\PhyUnitConv.xml";

			temp.Load(defunits);

			XmlNodeList xlist = temp.SelectNodes(@"//PhyClasses/PhyClass");

			foreach (XmlNode k in xlist)
			{
				string key = k.SelectSingleNode("Key").InnerText;
				string val = k.SelectSingleNode("DefUnit").InnerText;

				unitdefvalues.Add(key, val);
			}
		}

		/// <summary>
		/// This function will load the event signal data from the definition file
		/// </summary>
		private void LoadEventSignalsFromDefFile(string defFile, string io)
		{ 
			String xsdName = Path.GetFileNameWithoutExtension(defFile);

			// Read all nodes with type attribute "EventSignal"
			XmlNodeList nodeList = DefFile.SelectNodes("//*[@Type = 'EventSignal']");
			if (nodeList != null)
			{
				foreach (XmlNode currentNode in nodeList)
				{
					if (currentNode != null && currentNode.Attributes != null && currentNode.Attributes["Usage"] != null && currentNode.Attributes["Usage"].InnerText == "Livevalue")
					{
						EventItem item = new EventItem();

						foreach (XmlNode node in currentNode)
						{
							switch (node.Name)
							{
								case "Lr":
									item.Lr = node.InnerXml;
									item.Name = LoadNameLR(xsdName, item.Lr);
									break;
								case "Ph":
									item.Ph = node.InnerXml;
									break;
								default:
									break;
							}
						}

						item.FullName = GetFullName(currentNode, xsdName, item.Name, String.Empty);
						item.PathName = GetPathName(currentNode, currentNode.Name, String.Empty);

						if (!item.PathName.Contains("." + io + ".") && item.PathName != String.Empty)
						{
							item.PathName = item.PathName.Insert(item.PathName.IndexOf("."), "." + io);
						}

						bool add = true;

						foreach (EventItem ievent in EventSignals)
						{
							if (ievent.PathName == item.PathName)
							{
								add = false;
								break;
							}
						}

						Regex rx = new Regex(@"{([a-z]*[/.]*[_]*[A-Z]*[0-9]*)*}");

						//Imports do not contain a {PL_1}
						if (!rx.IsMatch(item.FullName))
						{
							item.NodeName = currentNode.Name;

							if (add)
							{
								EventSignals.Add(item);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// This function will load an Xmlnode that has a partial Xmlnode-like
		/// path, and converts it into a formal link and returns it.
		/// 
		/// For example
		/// PCPre/Sig would return MINILINK1/Out/PCPre/Sig
		/// based on the specified element and xpath
		/// </summary>
		/// <param name="xpath">Current Xpath</param>
		/// <param name="element">Element to search (ex. PHY child tags)</param>
		/// <returns>The link path</returns>
		private string LoadLinkXpath(string xpath, string element)
		{
			string retval = string.Empty;

			try
			{
				//Convert from parxpath to xpath and xpath to parxpath
				string tmp = PathParsing.ConvertParPathToXPath(xpath);

				if (DefFile != null)
				{
					XmlNode t = DefFile.SelectSingleNode(tmp);

					//Check and make sure we found the node
					if (t != null)
					{
						//Recursively go through the XMLNode until
						//all of the child nodes are found
						foreach (XmlNode n in t)
						{
							if (n.Name == element)
							{
								retval = XmlParsing.GetLinkedXPath(xpath, n.InnerXml, '/');
								break;
							}
						}
					}
				}
			}
			catch
			{ }
			return retval;
		}

		/// <summary>
		/// This function is used for parsing a value element in the def
		/// files.  This function is pretty straight forward, it builds the
		/// xpath to the current location and retrieves its data and returns
		/// this data.
		/// </summary>
		/// <param name="xpath">Current Xpath</param>
		/// <param name="element">Element to search (ex. PHY child tags)</param>
        /// <param name="parxpath">The parmtreeitem xpath</param>
		/// <returns>The data in the val node</returns>
        private string LoadParXMLElement(string xpath, string element, string parxpath)
        {
            string retval = string.Empty;

			XmlNode t = DefFile.SelectSingleNode(xpath);
			//Check and make sure we found the node
			if (t != null)
			{
				//Recursively go through the XMLNode until
				//all of the child nodes are found
				foreach (XmlNode n in t.ChildNodes)
				{
					if (n.Name == element)
					{
                        //This returns a xpath to the variable, so a function will have the 
                        //right instancenumber
						if (XmlParsing.LinkedValue.IsMatch(n.InnerXml))
						{
                            retval = XmlParsing.GetLinkedXPath(parxpath, n.InnerXml, '/');
						}
						else
						{
							retval = n.InnerXml;
						}
					}
				}
			}
            return retval;
        }
    }
}
