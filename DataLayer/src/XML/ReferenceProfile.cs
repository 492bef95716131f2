/*
 * Holds a profile's file name and active flag, set once in the constructor and exposed read-only
 * as Name and Active.
 */
using System;

namespace DataLayer.XML
{
	public class ReferenceProfile
	{
	  private String filename;
	  private Boolean active;
    public ReferenceProfile(String filename, Boolean active)
    {
      this.filename = filename;
      this.active = active;
    }

    public string Name
    {
      get{return filename;}
    }

    public Boolean Active
    {
      get{ return active;}
    }
	}
}
