namespace MelriLor.Core.Settings
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	using UnityEngine;

	public class DebugConfig
	{
		public class Setting
		{
			public string Name;
		
			public string TextName {
				get { return Name; }
			}

			public virtual void Save (IDebugConfigWriter writer)
			{
			}
		}
		
		public class Value : Setting
		{
			public Type Owner;
			public FieldInfo Variable;
			public LinkedList<FieldInfo> Parents;
			public object CurrentValue;
			public string Key
			{
				get {
					System.Text.StringBuilder builder = new System.Text.StringBuilder ();
					builder.Append(Owner);
					builder.Append("/");
					foreach(FieldInfo parent in Parents)
					{
						if (parent != Parents.First.Value)
						{
							builder.Append(".");
						}
						builder.Append(parent.Name);
					}
					if (Parents.Count > 0)
					{
						builder.Append(".");
					}
					builder.Append(Variable.Name);
					return builder.ToString();
				}
			}
			public object[] AlternateValues = new object[]{};

			
			public override void Save (IDebugConfigWriter writer)
			{
				writer.Save(this);
			}
		}

		public class Group : Setting
		{	
			public List<Setting> Settings = new List<Setting>();

			public Group GetCreateGroup<T>(string name)
				where T : Group, new()
			{
				Group foundGroup = null;
				foreach (Setting setting in Settings)
				{
					foundGroup = setting as Group;
					if ((foundGroup != null) && (foundGroup.Name == name))
					{
						return foundGroup;
					}
				}
				foundGroup = new T();
				foundGroup.Name = name;
				Settings.Add(foundGroup);
				return foundGroup;
			}

			public override void Save (IDebugConfigWriter writer)
			{
				writer.Save(this);
			}
		}
		
		public class Screen : Group
		{
			public override void Save (IDebugConfigWriter writer)
			{
				writer.Save(this);
			}
		}

		public DebugConfig ()
		{
			
		}
		
		public static void Load()
		{
			Debug.Log("DebugSettings: Loading settings");
			using(IDebugConfigReader reader = CreatePlatformReader())
			{
				ProjectConfig config = ProjectConfig.Instance;
				foreach(UnityEngine.ScriptableObject instance in config.Configs)
				{
					List<Value> values = new List<Value>();
					FindValues(instance, values);

					foreach (Value value in values) {
						
						object defaultValue = reader.Load (value);
						if(defaultValue == null)
						{
							continue;
						}
						object outputValue = null;
						IConvertible iconv = defaultValue as IConvertible;
						if (value.Variable.FieldType.IsEnum)
						{
							outputValue = System.Enum.Parse(value.Variable.FieldType, iconv.ToString());
						}
						else
						{
							outputValue = iconv.ToType(value.Variable.FieldType, null);
						}

						value.Variable.SetValue(value.CurrentValue, outputValue);
						WriteBackParents(instance, value);
					}
				}
			}
		}

		private static void WriteBackParents(object root, Value value)
		{
			List<FieldInfo> fields = new List<FieldInfo>(value.Parents);
			List<object> owners = new List<object>();
			object current = root;
			foreach (FieldInfo field in fields)
			{
				owners.Add(current);
				current = field.GetValue(current);
			}
			value.Variable.SetValue(current, value.Variable.GetValue(value.CurrentValue));
			object child = current;
			for (int i = fields.Count - 1; i >= 0; i--)
			{
				fields[i].SetValue(owners[i], child);
				child = owners[i];
			}
		}
		
		private static IDebugConfigReader CreatePlatformReader()
		{
#if UNITY_ANDROID
			return new DebugConfigReader_Android();
#endif
			return new DebugConfigReader_Stub();
		}
		
		private static Type GetType(string typeName)
		{
			Type outputType = Type.GetType(typeName);
			if (outputType != null)
			{
				return outputType;
			}
			foreach(System.Reflection.Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
			{
				outputType = assembly.GetType(typeName);
				if (outputType != null)
				{
					return outputType;
				}
			}
			return null;
		}
		
		public static void FindValues(System.Object root, List<Value> values)
		{
			LinkedList<FieldInfo> parentVariables = new LinkedList<FieldInfo>();
			FindValuesRecursive(root, root, parentVariables, values);
		}
		
		public static void FindSettings (System.Object root, Group group)
		{
			LinkedList<FieldInfo> parentVariables = new LinkedList<FieldInfo>();
			object[] customAttributes = root.GetType().GetCustomAttributes(typeof(ConfigMetaData), false);
			
			if (customAttributes.Length > 0)
			{
				ConfigMetaData metaData = customAttributes[0] as ConfigMetaData;
				if (metaData != null)
				{
					group = group.GetCreateGroup<Group>(metaData.Group);
					group = group.GetCreateGroup<Screen>(metaData.Name);
				}
			}
			else
			{
				group = group.GetCreateGroup<Group>(root.GetType().Name);
			}
			
			FindSettingsRecursive(root, root, parentVariables, group);
		}
		
		private static void FindSettingsRecursive(
			System.Object root,
			System.Object currentObject,
			LinkedList<FieldInfo> parents,
			Group group)
		{
			FieldInfo[] variables = currentObject.GetType().GetFields(
				BindingFlags.Public |
				BindingFlags.NonPublic |
				BindingFlags.Instance);
			foreach(FieldInfo variable in variables)
			{
				if(typeof(IConvertible).IsAssignableFrom(variable.FieldType))
				{
					Value value = new Value();
					value.Name = variable.Name;
					value.Owner = root.GetType();
					value.Variable = variable;
					value.CurrentValue = currentObject;
					value.AlternateValues = variable.GetCustomAttributes(false);

					value.Parents = new LinkedList<FieldInfo>(parents);
					
					group.Settings.Add(value);
				}
				else
				{
					parents.AddLast(variable);
	
					Group newGroup = null;
					if (group is Screen)
					{
						newGroup = group.GetCreateGroup<Group>(variable.Name);
					}
					else
					{
						newGroup = group.GetCreateGroup<Screen>(variable.Name);
					}
					object fieldValue = variable.GetValue(currentObject);
					if (fieldValue != null)
					{
						FindSettingsRecursive(root, fieldValue, parents, newGroup);
					}
					parents.RemoveLast();
				}
			}
		}
		
		
		private static void FindValuesRecursive(
			System.Object root,
			System.Object currentObject,
			LinkedList<FieldInfo> parentVariables,
			List<Value> values)
		{
			FieldInfo[] variables = currentObject.GetType().GetFields(
				BindingFlags.Public |
				BindingFlags.NonPublic |
				BindingFlags.Instance);
			foreach(FieldInfo variable in variables)
			{
				if(typeof(IConvertible).IsAssignableFrom(variable.FieldType))
				{
					Value value = new Value();
					value.Name = variable.Name;
					value.Owner = root.GetType();
					value.Variable = variable;
					value.CurrentValue = currentObject;
					
					value.AlternateValues = variable.GetCustomAttributes(false);
					
					value.Parents = new LinkedList<FieldInfo>(parentVariables);
					
					values.Add(value);
				}
				else
				{
					
					parentVariables.AddLast(variable);
					object fieldValue = variable.GetValue(currentObject);
					if (fieldValue != null)
					{
						FindValuesRecursive(root, fieldValue, parentVariables, values);
					}
					parentVariables.RemoveLast();
				}
			}
		}
	}
}
