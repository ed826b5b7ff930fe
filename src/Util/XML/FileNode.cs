/*
 * Reads an XML document into a simple tree of named nodes, each holding an ordered list of child
 * nodes and a list of name-value attributes. The reader constructor recurses once per non-empty
 * element and returns at that element's end tag. Empty elements and text are folded into
 * attributes or small child nodes. Lookups by name scan from the end, so the last match wins, and
 * lookups by index return null when out of range. GetValuesFloat parses semicolon-separated lists
 * of numbers.
 */
using System;
using System.Collections;
using System.Xml;
using System.Globalization;

namespace ZENVOBEX.Util.XML
{
	class FileNode
	{
		public FileNode()
		{
			this.c_pName = null;
			this.c_pChildrenNodes = new ArrayList(0);
			this.c_pAttributes = new ArrayList(0);
		}

		public FileNode(string pName)
		{
			this.c_pName = pName;
			this.c_pChildrenNodes = new ArrayList(0);
			this.c_pAttributes = new ArrayList(1);
		}

		/// <summary>
		/// The reader must be on an element. Its attributes are read first, then nodes are consumed
		/// until the element's end tag.
		/// </summary>
		public FileNode(XmlTextReader rdr)
		{
			XmlNodeType nType;
			FileNode pNode = null;
			string name=null;
			this.c_pChildrenNodes = new ArrayList(1);
			this.c_pAttributes = new ArrayList(1);

			this.c_pName = rdr.Name;

			while (rdr.MoveToNextAttribute())
			{
				this.c_pAttributes.Add(new FileNodeAttribute(rdr.Name, rdr.Value));
			}

			while (rdr.Read())
			{
				nType = rdr.NodeType;
				switch (nType)
				{
					case XmlNodeType.Element:
						// Empty elements do not recurse. One with at most one attribute becomes an
						// attribute of this node named after the element, so <size v="3"/> adds
						// size=3; one with two or more becomes a child carrying them. Non-empty
						// elements recurse, and the nested call consumes up to their end tag.
						if (rdr.IsEmptyElement == true)
						{
							if (rdr.AttributeCount <= 1)
							{
								// The name is taken before MoveToNextAttribute, which moves the
								// reader onto the attribute and changes rdr.Name.
								name = rdr.Name;
								rdr.MoveToNextAttribute();
								this.c_pAttributes.Add(new FileNodeAttribute(name, rdr.Value));
							}
							else
							{
								pNode = new FileNode(rdr.Name);
								this.c_pChildrenNodes.Add(pNode);
								while (rdr.MoveToNextAttribute())
								{
									pNode.AddAttribute(new FileNodeAttribute(rdr.Name, rdr.Value));
								}
							}
						}
						else 
							this.c_pChildrenNodes.Add(new FileNode(rdr));
						break;
					case XmlNodeType.Text:
						// Text content is kept as an attribute named "text"; other node types,
						// such as whitespace and comments, are skipped.
						this.c_pAttributes.Add(new FileNodeAttribute("text", rdr.Value));
					break;
					case XmlNodeType.EndElement:
						// This element's end tag finishes the node, because nested end tags are
						// consumed by the recursive calls.
						return;
				}
			}
		}

		public FileNode GetNode(string pName)
		{
			// Searches backwards from the last child, so with duplicate names the last one is
			// returned; the comparison is case-sensitive.
			for (int i = (this.c_pChildrenNodes.Count) - 1; i >= 0; i--)
			{
				FileNode pNode = (FileNode)this.c_pChildrenNodes[i];

				if (pNode.Name.Equals(pName))
					return pNode;
			}
			return null;
		}

		public FileNode GetNode(int iNumber)
		{
			if (iNumber >= this.c_pChildrenNodes.Count || iNumber < 0)
				return null;

			return (FileNode)this.c_pChildrenNodes[iNumber];
		}

		public FileNodeAttribute GetAttribute(string pName)
		{
			for (int i = (this.c_pAttributes.Count) - 1; i >= 0; i--)
			{
				FileNodeAttribute pAtt = (FileNodeAttribute)this.c_pAttributes[i];

				if (pAtt.Name.Equals(pName))
					return pAtt;
			}
			return null;
		}

		public FileNodeAttribute GetAttribute(int iNumber)
		{
			if (iNumber >= this.c_pAttributes.Count || iNumber < 0)
				return null;

			return (FileNodeAttribute)this.c_pAttributes[iNumber];
		}

		public string GetAttributeValue(string pName)
		{
			FileNodeAttribute pAtt = null;
			pAtt = this.GetAttribute(pName);
			if (pAtt != null)
				return pAtt.Value;

			return null;
		}

		public string GetAttributeValue(int iNumber)
		{
			FileNodeAttribute pAtt = null;
			pAtt = this.GetAttribute(iNumber);
			if (pAtt != null)
				return pAtt.Value;

			return null;
		}
		/// <summary>
		/// Inserts each child and attribute at the front of pNode's lists, so they land in reverse
		/// order ahead of pNode's own: children [a, b] become [b, a, ...]. The same objects are
		/// shared, not duplicated.
		/// </summary>
		public void CopyTo(FileNode pNode)
		{
			for (int i = 0; i < this.c_pChildrenNodes.Count; i++)
			{
				pNode.AddChildS((FileNode)this.c_pChildrenNodes[i]);
			}
			for (int i = 0; i < this.c_pAttributes.Count; i++)
			{
				pNode.AddAttributeS((FileNodeAttribute)this.c_pAttributes[i]);
			}
		}

		public void AddAttribute(FileNodeAttribute att)
		{
			this.c_pAttributes.Add(att);
		}

		public void AddAttributeS(FileNodeAttribute att)
		{
			this.c_pAttributes.Insert(0, att);
		}

		public void AddChild(FileNode node)
		{
			this.c_pChildrenNodes.Add(node);
		}

		public void AddChildS(FileNode node)
		{
			this.c_pChildrenNodes.Insert(0, node);
		}

		/// <summary>
		/// Splits on ';' and parses each field as a float, so "1.5;2;3" gives {1.5, 2, 3}.
		/// </summary>
		public static float[] GetValuesFloat(string pString)
		{
			int l, dot;
			int cout;
			int nCount = 0;
			int end = -1;
			NumberFormatInfo myNumberFormat = null;
			float[] m = null;
			cout = 0;
			nCount = 0;
			end = -1;
			do
			{
				// Counts fields as semicolons plus one, but the search stops at a semicolon at
				// index 0, so a leading one is not counted.
				nCount++;	
				end = pString.IndexOf(";", (end)+1);
			}while(end >0);

			m = new float[nCount];
			m.Initialize();
			
			cout = 0;
			l = 0;
			dot = 0;
			// Uses a fresh NumberFormatInfo rather than the current culture, so parsing does not
			// follow the machine's settings.
			myNumberFormat = new NumberFormatInfo();
			myNumberFormat.CurrencyDecimalSeparator = ",";
			int n;
			for(n = cout; n < nCount; n++)
			{
				// Each field runs from cout to the next ';' or the end of the string; an empty
				// field, as in "1;;2", makes Convert.ToSingle throw.
				l = pString.IndexOf(";", (cout)+1);
				if(l < 0)
					l = pString.Length;
				dot = l - cout;
				m[n] = Convert.ToSingle(pString.Substring(cout,dot), myNumberFormat);
				cout = l+1;
			}
			return m;
		}

		public int AttributeCount
		{
			get
			{
				return this.c_pAttributes.Count;
			}
		}

		public int ChildCount
		{
			get
			{
				return this.c_pChildrenNodes.Count;
			}
		}

		public string Name
		{
			get
			{
				return this.c_pName;
			}
		}

		/// <summary>
		/// Returns the live list, so changes made through it change the node.
		/// </summary>
		public ArrayList Attributes
		{
			get
			{
				return this.c_pAttributes;
			}
		}

		private string c_pName;
		private ArrayList c_pChildrenNodes;
		private ArrayList c_pAttributes;
	}

	/// <summary>
	/// A name and value pair, both set only by the constructor.
	/// </summary>
	class FileNodeAttribute
	{
		public FileNodeAttribute(string pName, string pValue)
		{
			this.c_pName = pName;
			this.c_pValue = pValue;
		}
		
		public string Name
		{
			get
			{
				return this.c_pName;
			}
		}

		public string Value
		{
			get
			{
				return this.c_pValue;
			}
		}

		private string c_pName;
		private string c_pValue;
	}
}
