/*
 * Stores project metadata as one settings record: a name, a description, an approval flag, a
 * repeat-question choice and three thumbnail sizes. Each thumbnail is persisted as a base64 string
 * and exposed as a Bitmap that is decoded on first read and cached in a field. The row constructor
 * fills every DataName-tagged property by reflection. The value constructor assigns through the
 * bitmap setters, so the base64 strings are produced from the given images.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Helpers;

namespace Cyrinia.SettingsDB.Settings.ProjectSettings;

[TableName("ProjectInfo")]
public class ProjectInfo : BaseSettings
{
	private string _projectName;

	private string _thumbnail56;

	private Bitmap _thumbnailBitmap56;

	private string _thumbnail80;

	private Bitmap _thumbnailBitmap80;

	private string _thumbnail256;

	private Bitmap _thumbnailBitmap256;

	private string _description;

	private bool _isBelmetoApproved;

	private RepeatQuestion _updateSettingFromNewAP;

	[DataName("ProjectName")]
	public string ProjectName
	{
		get
		{
			return _projectName;
		}
		private set
		{
			_projectName = value;
		}
	}

	[DataName("Thumbnail56")]
	public string Thumbnail56
	{
		get
		{
			return _thumbnail56;
		}
		private set
		{
			_thumbnail56 = value;
		}
	}

	public Bitmap ThumbnailBitmap56
	{
		get
		{
			// Decodes only when the cache is empty and the string is set. The decoded image passes
			// through InvertBitmapColors, whereas the setter below encodes a bitmap as given.
			if (Thumbnail56 != null && _thumbnailBitmap56 == null)
			{
				_thumbnailBitmap56 = (_thumbnailBitmap56 = BitmapHelper.InvertBitmapColors(BitmapHelper.Base64ToBitmap(Thumbnail56)));
			}
			return _thumbnailBitmap56;
		}
		set
		{
			_thumbnailBitmap56 = value;
			// Assigning null clears only the cache and leaves Thumbnail56 untouched, so the next
			// read decodes the old string again.
			if (_thumbnailBitmap56 != null)
			{
				Thumbnail56 = BitmapHelper.BitmapToBase64(_thumbnailBitmap56);
			}
		}
	}

	[DataName("Thumbnail80")]
	public string Thumbnail80
	{
		get
		{
			return _thumbnail80;
		}
		private set
		{
			_thumbnail80 = value;
		}
	}

	public Bitmap ThumbnailBitmap80
	{
		get
		{
			if (Thumbnail80 != null && _thumbnailBitmap80 == null)
			{
				_thumbnailBitmap80 = (_thumbnailBitmap80 = BitmapHelper.InvertBitmapColors(BitmapHelper.Base64ToBitmap(Thumbnail80)));
			}
			return _thumbnailBitmap80;
		}
		set
		{
			_thumbnailBitmap80 = value;
			if (_thumbnailBitmap80 != null)
			{
				Thumbnail80 = BitmapHelper.BitmapToBase64(_thumbnailBitmap80);
			}
		}
	}

	[DataName("Thumbnail256")]
	public string Thumbnail256
	{
		get
		{
			return _thumbnail256;
		}
		private set
		{
			_thumbnail256 = value;
		}
	}

	public Bitmap ThumbnailBitmap256
	{
		get
		{
			if (Thumbnail256 != null && _thumbnailBitmap256 == null)
			{
				_thumbnailBitmap256 = (_thumbnailBitmap256 = BitmapHelper.InvertBitmapColors(BitmapHelper.Base64ToBitmap(Thumbnail256)));
			}
			return _thumbnailBitmap256;
		}
		set
		{
			_thumbnailBitmap256 = value;
			if (_thumbnailBitmap256 != null)
			{
				Thumbnail256 = BitmapHelper.BitmapToBase64(_thumbnailBitmap256);
			}
		}
	}

	[DataName("Description")]
	public string Description
	{
		get
		{
			return _description;
		}
		private set
		{
			_description = value;
		}
	}

	[DataName("IsBelmetoApproved")]
	public bool IsBelmetoApproved
	{
		get
		{
			return _isBelmetoApproved;
		}
		private set
		{
			_isBelmetoApproved = value;
		}
	}

	[DataName("UpdateSettingFromNewAP")]
	public RepeatQuestion UpdateSettingFromNewAP
	{
		get
		{
			return _updateSettingFromNewAP;
		}
		private set
		{
			_updateSettingFromNewAP = value;
		}
	}

	/// <summary>
	/// Public route for changing this value, since the property setter is private.
	/// </summary>
	public void SetUpdateSettingFromNewAP(RepeatQuestion repeatQuestion)
	{
		UpdateSettingFromNewAP = repeatQuestion;
	}

	public ProjectInfo(System.Data.DataRow row)
		: base()
	{
		// GetProperties also returns inherited public properties, so tagged properties of the base
		// class are filled here too.
		foreach (System.Reflection.PropertyInfo item in GetType().GetProperties().Where((System.Reflection.PropertyInfo e) => e.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()).ToList())
		{
			string text = ((DataNameAttribute)item.GetCustomAttribute(typeof(DataNameAttribute)))?.Value;
			// A column missing from the row sets the property to its type's default, for example
			// false for a bool and null for a string.
			object defaultValue = item.PropertyType.IsValueType ? Activator.CreateInstance(item.PropertyType) : null;
			if (row.Table.Columns.Contains(text))
			{
				defaultValue = row[text];
			}
			// Conversion from the raw column value to the property type is left to
			// PropertyParserHelper.SetValue.
			PropertyParserHelper.SetValue(item, this, defaultValue, null);
		}
	}

	public ProjectInfo(Guid Guid, Bitmap thumbnail56, Bitmap thumbnail80, Bitmap thumbnail256, string projectName, string description, RepeatQuestion updateSettingFromNewAP)
	{
		base.GUID = Guid;
		// Going through the bitmap setter encodes the image into Thumbnail56. A null bitmap leaves
		// the string null.
		ThumbnailBitmap56 = thumbnail56;
		ProjectName = projectName;
		ThumbnailBitmap80 = thumbnail80;
		UpdateSettingFromNewAP = updateSettingFromNewAP;
		ThumbnailBitmap256 = thumbnail256;
		// IsBelmetoApproved is not assigned here and keeps false.
		Description = description;
	}
}
