/*
 * Records a recently opened project as a path and a date, and the row constructor leaves loading
 * to the base class.
 */
using System;
using Cyrinia.SettingsDB.Attributes;

namespace Cyrinia.SettingsDB.Settings.ProjectSettings;

[TableName("RecentProject")]
public class RecentProject : BaseSettings
{
	private DateTime _date;

	private string _path;

	[DataName("Date")]
	public DateTime Date
	{
		get
		{
			return _date;
		}
		set
		{
			_date = value;
		}
	}

	[DataName("Path")]
	public string Path
	{
		get
		{
			return _path;
		}
		private set
		{
			_path = value;
		}
	}

	public RecentProject(System.Data.DataRow row)
		: base(row)
	{
	}

	public RecentProject(DateTime date, string path)
	{
		// Each new entry gets a fresh GUID, so the same path added twice yields two distinct
		// records.
		base.GUID = Guid.NewGuid();
		Path = path;
		Date = date;
	}
}
