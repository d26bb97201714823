/*
 * Parses a JSON array of equipment records into nested classes and keeps the result for later
 * queries. ParseText replaces the stored list on each call. GetEquipment and Count read that list,
 * with null standing for nothing parsed, which Count reports as 0. The nested classes follow the
 * shape of the JSON so Json.NET can fill them by property name. Members the code leaves untyped
 * are held as object or List<object>. The nested Attribute class hides System.Attribute anywhere
 * inside this class.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZalveRix.Obnolia2
{
	public class Obnolia2EquipmentExplorer
	{
		/// <summary>
		/// Null until non-blank text parses, and set back to null by blank text or a failed parse;
		/// an empty JSON array instead leaves an empty list, which Count also reports as 0.
		/// </summary>
		private List<Equipment> m_equipment;

		/// <summary>
		/// Starts with no list, so GetEquipment returns null and Count returns 0 until ParseText
		/// has been called.
		/// </summary>
		public Obnolia2EquipmentExplorer()
		{
			m_equipment = null;
		}

		/// <summary>
		/// Blank text clears the list. On a parse failure the list is cleared too and the exception
		/// is passed on to the caller.
		/// </summary>
		public void ParseText(string text)
		{
			// Without the catch, a failed DeserializeObject would leave the previous call's list
			// in place, because the assignment below never runs.
			try
			{
				if (string.IsNullOrWhiteSpace(text))
				{
					m_equipment = null;
				}
				else
				{
					/* [asset/configure/equipment/])
					 * [{"id":390,"equipment":{"id":2,"equipmentType":{"id":1,"name":"Beverage Cooler"},"manufacturer":{"id":4,"name":"ISI"},"model":"GDM200L","description":null,"cd":null,"mediaLinks":[],
					 * "dag":{"id":16,"attributes":{"CONFIG_ELLIG_EQUIPMENT":{"id":1,"attribute":{"cd":"Y ","type":"boolean","defaultValue":"N","activeDate":null,"inactiveDate":null,"valueListStr":null,"name":"E-Log-Equipment","sortOrder":0},"value":"N"},"CONFIG_ELLIG_QUIZ":{"id":2,"attribute":{"cd":"TE","type":"boolean","defaultValue":"N","activeDate":null,"inactiveDate":null,"valueListStr":null,"name":"E-Log-Quiz","sortOrder":0},"value":"N"},"YF_ID":{"id":3,"attribute":{"cd":"YFID","type":"string","defaultValue":null,"activeDate":null,"inactiveDate":null,"valueListStr":null,"name":"Yumi First ID","sortOrder":4},"value":null},"CONFIG_ELLIG_MENU_ITEM":{"id":10,"attribute":{"cd":"E60 ","type":"boolean","defaultValue":"N","activeDate":null,"inactiveDate":null,"valueListStr":null,"name":"E-Log-Menu Item","sortOrder":5},"value":"N"},"CONFIG_ELLIG_TASK":{"id":11,"attribute":{"cd":"E58 ","type":"boolean","defaultValue":"N","activeDate":null,"inactiveDate":null,"valueListStr":null,"name":"E-Log-Task","sortOrder":6},"value":"N"},"FW_CD":{"id":12,"attribute":{"cd":"120 ","type":"string","defaultValue":null,"activeDate":null,"inactiveDate":null,"valueListStr":null,"name":"120","sortOrder":7},"value":null},"CONFIG_ELLIG_CALENDAR_EVENT":{"id":13,"attribute":{"cd":"IQ2 ","type":"boolean","defaultValue":"N","activeDate":null,"inactiveDate":null,"valueListStr":null,"name":"E-Log-Calendar Events","sortOrder":8},"value":"N"},"RMM_ELIGIBLE":{"id":14,"attribute":{"cd":"RMME","type":"boolean","defaultValue":"N","activeDate":null,"inactiveDate":null,"valueListStr":null,"name":"RMM Eligible","sortOrder":9},"value":"N"}},"deletedDateTime":null,"lookDagType":{"cd":"EQUIPMENT","name":"EQUIPMENT","roleCds":["ROLE_SCORING","ROLE_ASSET_CONFIG","ROLE_WORK_PLANNING","ROLE_TASK_MANAGEMENT"]},"name":"GDM200L","dagPath":null,"leaf":true,"parentId":18},
					 *  "tempReadingAutomated":false,"calibrationSets":[],"calibrationLogCategories":[],"materialNo":null,"section":null,"subSection":null,"temperatureLogCategories":[],
					 *  "lookTemperatureHandlingProfile":null,"lookTemperatureHoldingProfile":{"cd":"OTHER","name":"OTHER","dangerTemperature":{"minTemperatureF":36,"maxTemperatureF":38,"minTemperatureC":36,"maxTemperatureC":38},"holdingTemperature":{"minTemperatureF":36,"maxTemperatureF":38,"minTemperatureC":36,"maxTemperatureC":38},"updatedDateTime":null},"schedules":[],"scheduled":false,"qualityCheckCategories":[],"equipmentHoldingCategories":[]},"zone":1,"serialNumber":null,"lookCalibrationSet":null,"automatedTempReading":false,"automatedTempReadingId":null}]
					 */
					m_equipment = JsonConvert.DeserializeObject<List<Equipment>>(text);
				}
			}
			catch (Exception)
			{
				m_equipment = null;
				// A bare throw keeps the original stack trace; after it the explorer is empty and
				// Count returns 0.
				throw;
			}
		}

		/// <summary>
		/// Returns the stored list itself, not a copy, so a caller's changes show up in later Count
		/// calls; null after blank or failed input.
		/// </summary>
		public List<Equipment> GetEquipment()
		{
			return m_equipment;
		}

		public int Count()
		{
			// A null list gives 0, otherwise the element count, so callers need no null check just
			// to get a size.
			return (m_equipment == null) ? 0 : m_equipment.Count;
		}

		/// <summary>
		/// The nested types from here on follow the JSON keys, and Json.NET matches properties to
		/// keys by name with case ignored by default. Renaming a property therefore breaks the
		/// mapping unless a JsonProperty attribute is added.
		/// </summary>
		public class EquipmentType
		{
			// Prop.
			public int id { get; set; }

			// Prop.
			public string name { get; set; }
		}

		public class Manufacturer
		{
			// Prop.
			public int id { get; set; }

			// Prop.
			public string name { get; set; }
		}

		/// <summary>
		/// Inside the explorer this class hides System.Attribute. The date and value-list members
		/// are object, so any JSON value there, null included, parses without a conversion error.
		/// sortOrder is int, so a JSON null there fails the parse.
		/// </summary>
		public class Attribute
		{
			// Prop.
			public string cd { get; set; }

			// Prop.
			public string type { get; set; }

			// Prop.
			public string defaultValue { get; set; }

			// Prop.
			public object activeDate { get; set; }

			// Prop.
			public object inactiveDate { get; set; }

			// Prop.
			public object valueListStr { get; set; }

			// Prop.
			public string name { get; set; }

			// Prop.
			public int sortOrder { get; set; }
		}

		/// <summary>
		/// Each keyed attribute wrapper below has the same id, attribute and value shape; there is
		/// one class per property of Attributes.
		/// </summary>
		public class CONFIGELLIGEQUIPMENT
		{
			// Prop.
			public int id { get; set; }

			// Prop.
			public Attribute attribute { get; set; }

			// Prop.
			public string value { get; set; }
		}

		public class CONFIGELLIGQUIZ
		{
			// Prop.
			public int id { get; set; }

			// Prop.
			public Attribute attribute { get; set; }

			// Prop.
			public string value { get; set; }
		}

		/// <summary>
		/// Unlike the other wrappers, value is object rather than string, so it keeps whatever JSON
		/// type arrives.
		/// </summary>
		public class YFID
		{
			// Prop.
			public int id { get; set; }

			// Prop.
			public Attribute attribute { get; set; }

			// Prop.
			public object value { get; set; }
		}

		public class CONFIGELLIGMENUITEM
		{
			// Prop.
			public int id { get; set; }

			// Prop.
			public Attribute attribute { get; set; }

			// Prop.
			public string value { get; set; }
		}

		public class CONFIGELLIGTASK
		{
			// Prop.
			public int id { get; set; }

			// Prop.
			public Attribute attribute { get; set; }

			// Prop.
			public string value { get; set; }
		}

		public class FWCD
		{
			// Prop.
			public int id { get; set; }

			// Prop.
			public Attribute attribute { get; set; }

			// Prop.
			public string value { get; set; }
		}

		public class CONFIGELLIGCALENDAREVENT
		{
			// Prop.
			public int id { get; set; }

			// Prop.
			public Attribute attribute { get; set; }

			// Prop.
			public string value { get; set; }
		}

		public class RMMELIGIBLE
		{
			// Prop.
			public int id { get; set; }

			// Prop.
			public Attribute attribute { get; set; }

			// Prop.
			public string value { get; set; }
		}

		/// <summary>
		/// Maps a JSON object with fixed attribute keys. Under Json.NET's default settings, keys
		/// not listed here are dropped silently, and a missing key leaves its property null, so
		/// readers must check before reaching into attribute or value.
		/// </summary>
		public class Attributes
		{
			// Prop.
			public CONFIGELLIGEQUIPMENT CONFIG_ELLIG_EQUIPMENT { get; set; }

			// Prop.
			public CONFIGELLIGQUIZ CONFIG_ELLIG_QUIZ { get; set; }

			// Prop.
			public YFID YF_ID { get; set; }

			// Prop.
			public CONFIGELLIGMENUITEM CONFIG_ELLIG_MENU_ITEM { get; set; }

			// Prop.
			public CONFIGELLIGTASK CONFIG_ELLIG_TASK { get; set; }

			// Prop.
			public FWCD FW_CD { get; set; }

			// Prop.
			public CONFIGELLIGCALENDAREVENT CONFIG_ELLIG_CALENDAR_EVENT { get; set; }

			// Prop.
			public RMMELIGIBLE RMM_ELIGIBLE { get; set; }
		}

		public class LookDagType
		{
			// Cd.
			public string cd { get; set; }

			// Prop.
			public string name { get; set; }

			// Prop.
			public List<string> roleCds { get; set; }
		}

		/// <summary>
		/// parentId is nullable, so a node with a null parent parses. id and leaf are not nullable,
		/// so a JSON null in either fails the whole parse.
		/// </summary>
		public class Dag
		{
			// Prop.
			public int id { get; set; }

			// Prop.
			public Attributes attributes { get; set; }

			// Prop.
			public object deletedDateTime { get; set; }

			// Prop.
			public LookDagType lookDagType { get; set; }

			// Prop.
			public string name { get; set; }

			// Prop.
			public object dagPath { get; set; }

			// Prop.
			public bool leaf { get; set; }

			// FK.
			public int? parentId { get; set; }
		}

		/// <summary>
		/// Has the same four bounds as HoldingTemperature in both scales. They are doubles, so
		/// fractional limits are kept, and a JSON null in any of them fails the parse.
		/// </summary>
		public class DangerTemperature
		{
			// Prop.
			public double minTemperatureF { get; set; }

			// Prop.
			public double maxTemperatureF { get; set; }

			// Prop.
			public double minTemperatureC { get; set; }

			// Prop.
			public double maxTemperatureC { get; set; }
		}

		/// <summary>
		/// Has the same shape as DangerTemperature; each range keeps both scales side by side
		/// rather than converting between them.
		/// </summary>
		public class HoldingTemperature
		{
			// Prop.
			public double minTemperatureF { get; set; }

			// Prop.
			public double maxTemperatureF { get; set; }

			// Prop.
			public double minTemperatureC { get; set; }

			// Prop.
			public double maxTemperatureC { get; set; }
		}

		/// <summary>
		/// Either range can be absent from the JSON, which leaves that property null; the holding
		/// profile as a whole can also be null on EquipmentData.
		/// </summary>
		public class LookTemperatureHoldingProfile
		{
			// Cd.
			public string cd { get; set; }

			// Prop.
			public string name { get; set; }

			// Prop.
			public DangerTemperature dangerTemperature { get; set; }

			// Prop.
			public HoldingTemperature holdingTemperature { get; set; }

			// Prop.
			public object updatedDateTime { get; set; }
		}

		/// <summary>
		/// The inner record, reached through Equipment.equipment. The List&lt;object&gt; members
		/// receive JSON arrays whose object elements arrive as Json.NET token objects rather than
		/// typed classes, so reading them needs casting.
		/// </summary>
		public class EquipmentData
		{
			// Prop.
			public int id { get; set; }

			// Prop.
			public EquipmentType equipmentType { get; set; }

			// Prop.
			public Manufacturer manufacturer { get; set; }

			// Prop.
			public string model { get; set; }

			// Prop.
			public string description { get; set; }

			// Prop.
			public string cd { get; set; }

			// Prop.
			public List<object> mediaLinks { get; set; }

			// Prop.
			public Dag dag { get; set; }

			// Prop.
			public bool tempReadingAutomated { get; set; }

			// Prop.
			public List<object> calibrationSets { get; set; }

			// Prop.
			public List<object> calibrationLogCategories { get; set; }

			// Prop.
			public object materialNo { get; set; }

			// Prop.
			public object section { get; set; }

			// Prop.
			public object subSection { get; set; }

			// Prop.
			public List<object> temperatureLogCategories { get; set; }

			// Prop.
			public object lookTemperatureHandlingProfile { get; set; }

			// Prop.
			public LookTemperatureHoldingProfile lookTemperatureHoldingProfile { get; set; }

			// Prop.
			public List<object> schedules { get; set; }

			// Prop.
			public bool scheduled { get; set; }

			// Prop.
			public List<object> qualityCheckCategories { get; set; }

			// Prop.
			public List<object> equipmentHoldingCategories { get; set; }
		}

		/// <summary>
		/// Each top-level array element wraps an EquipmentData record with its own id, zone and
		/// serial number. zone is int, so a JSON null there fails the parse; lookCalibrationSet is
		/// nullable and accepts one.
		/// </summary>
		public class Equipment
		{
			// Prop.
			public int id { get; set; }

			// Prop.
			public EquipmentData equipment { get; set; }

			// Prop.
			public int zone { get; set; }

			// Prop.
			public string serialNumber { get; set; }

			// Prop.
			public int? lookCalibrationSet { get; set; }

			// Prop.
			public bool automatedTempReading { get; set; }

			// Prop.
			public string automatedTempReadingId { get; set; }
		}
	}
}
