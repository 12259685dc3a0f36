using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Lets a save file name only the types a WAD is made of, so loading a slot builds nothing else.
/// </summary>
public class WadBinder : SerializationBinder
{
    static readonly HashSet<Type> wadTypes = new HashSet<Type>
    {
        typeof(WAD), typeof(ParagraphPersistentData), typeof(MapLocationPersistentData), typeof(UpdatedParagraphs),
        typeof(Action), typeof(ActionType), typeof(PageType), typeof(List<ParagraphPersistentData>),
        typeof(List<UpdatedParagraphs>), typeof(List<Action>), typeof(List<List<MapLocationPersistentData>>),
        typeof(List<MapLocationPersistentData>), typeof(List<int>), typeof(List<string>)
    };

    public override Type BindToType(string assemblyName, string typeName)
    {
        Type type = Type.GetType(typeName + ", " + assemblyName);
        if (type == null || !wadTypes.Contains(type))
        {
            throw new SerializationException("A save file cannot hold " + typeName);
        }
        return type;
    }
}
