using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App.Reflection.Proxies;

namespace App.Contracts
{
    /// <summary>
    /// The model of one generated type: the wrapped type it stands for, the overrides that wrapper
    /// reports, and the properties, members, imports and enum values written for it. Several
    /// callers reach the same state under different names; those names are kept as aliases here.
    /// </summary>
    internal class TypeMetadata
    {
        private Type sourceType;
        private bool hasBaseTypeOverride;
        private string namespaceRoot;
        private string relativeNamespace;
        private bool? hasFixedNamespace;
        private bool? isGenericTypeOverride;
        private bool? isGenericTypeDefinitionOverride;

        /// <summary>
        /// The list is shared, not copied. The wrapper is linked back to this node, so the type
        /// reports the overrides held here.
        /// </summary>
        public TypeMetadata(List<TypeMetadata> allTypes, WrappedType classType)
        {
            AllTypes = allTypes;
            ClassType = classType;
            if (classType != null)
            {
                classType.Node = this;
            }
        }

        /// <summary>
        /// Every model registered next to this one, used to swap types for their registered
        /// equivalents.
        /// </summary>
        public List<TypeMetadata> AllTypes { get; }

        public WrappedType ClassType { get; }

        public WrappedType TypeReference => ClassType;

        public List<TypeMetadata> KnownTypes() => AllTypes;

        public Type ProxyType() => ClassType;

        public Type GetContainer() => ClassType;

        /// <summary>
        /// The type that stands for this model: the enum itself for a nullable enum, otherwise the
        /// wrapped type.
        /// </summary>
        public Type BaseType() => IsNullableEnum() ? Nullable.GetUnderlyingType(ClassType.Inner) : ClassType;

        public bool IsNullableEnum() => ClassType != null && Nullable.GetUnderlyingType(ClassType.Inner)?.IsEnum == true;

        public bool IsEnum() => ClassType != null && (IsNullableEnum() || ClassType.IsEnum);

        /// <summary>
        /// The type this model extends. Setting it, even to null, makes it override the wrapped
        /// type's own base type.
        /// </summary>
        public Type SourceType
        {
            get { return sourceType; }
            set
            {
                sourceType = value;
                hasBaseTypeOverride = true;
            }
        }

        public bool HasBaseTypeOverride() => hasBaseTypeOverride;

        public Type BaseTypeOverride() => SourceType;

        public Type DeclaringType { get; set; }

        public Type DeclaringTypeOverride() => DeclaringType;

        public Type UnderlyingType { get; set; }

        public Type UnderlyingTypeOverride() => UnderlyingType;

        /// <summary>
        /// Null keeps the wrapped type's own name.
        /// </summary>
        public string Name { get; set; }

        public string NameOverride() => Name;

        public string GetTypeName() => Name;

        public void SetTypeName(string name) => Name = name;

        public void ChangeName(string name) => Name = name;

        public void Set(string name) => Name = name;

        /// <summary>
        /// The output file name; null or empty leaves it to the naming rules.
        /// </summary>
        public string FileName { get; set; }

        public string ClassName
        {
            get { return FileName; }
            set { FileName = value; }
        }

        public string GetFileName() => FileName;

        public string GetLabel() => FileName;

        public void SetFileName(string fileName) => FileName = fileName;

        public void ChangeFileName(string fileName) => FileName = fileName;

        public OutputCasing? Casing { get; set; }

        public OutputCasing? OutputKind
        {
            get { return Casing; }
            set { Casing = value; }
        }

        /// <summary>
        /// The folder the model is registered under; the namespace is built below it.
        /// </summary>
        public string NamespaceRoot() => namespaceRoot;

        public void NamespaceRoot(string root) => namespaceRoot = root;

        public string Namespace
        {
            get { return namespaceRoot; }
            set { namespaceRoot = value; }
        }

        public bool HasParentPath() => !string.IsNullOrEmpty(namespaceRoot);

        public string GetParentPath() => namespaceRoot;

        /// <summary>
        /// A path below the root. Once set, it replaces the wrapped type's own namespace.
        /// </summary>
        public string RelativeNamespace() => relativeNamespace;

        public void RelativeNamespace(string path) => relativeNamespace = path;

        public string OutputPath
        {
            get { return relativeNamespace; }
            set { relativeNamespace = value; }
        }

        public void SetNullable(string path) => relativeNamespace = path;

        public bool? UsesRelativeNamespace() => relativeNamespace != null;

        /// <summary>
        /// True when the namespace is the root alone, as for models that have no CLR type.
        /// </summary>
        public bool? HasFixedNamespace() => hasFixedNamespace;

        public void HasFixedNamespace(bool? value) => hasFixedNamespace = value;

        public void SetNullable(bool value) => hasFixedNamespace = value;

        /// <summary>
        /// Makes the namespace exactly the given path.
        /// </summary>
        public void ChangePath(string path)
        {
            namespaceRoot = path;
            relativeNamespace = null;
            hasFixedNamespace = true;
        }

        public bool? IsGenericParameter { get; set; }

        public bool? IsGenericParameterOverride() => IsGenericParameter;

        public bool? IsGenericTypeOverride() => isGenericTypeOverride;

        public void IsGenericTypeOverride(bool? value) => isGenericTypeOverride = value;

        public bool? IsGenericTypeDefinitionOverride() => isGenericTypeDefinitionOverride;

        public void IsGenericTypeDefinitionOverride(bool? value) => isGenericTypeDefinitionOverride = value;

        /// <summary>
        /// Makes a model that has no CLR type report itself as an interface.
        /// </summary>
        public bool IsInterface { get; set; }

        /// <summary>
        /// Generic parameter declared by the type that uses it; such types are not collected.
        /// </summary>
        public bool IsDeclared { get; set; }

        public bool IsDotNetCoreType => IsDeclared;

        /// <summary>
        /// Hidden models stand for a name exported elsewhere: they are neither emitted nor
        /// imported.
        /// </summary>
        public bool IsHidden { get; set; }

        public bool IsIgnored => IsHidden;

        public bool IsAliasType() => IsHidden;

        /// <summary>
        /// Null leaves the constructor to the engine options.
        /// </summary>
        public bool? IsFlagged { get; set; }

        public bool? ConstructorIsVisible => IsFlagged;

        /// <summary>
        /// An enum whose members come from EnumValues rather than from a CLR enum.
        /// </summary>
        public bool HasCustomValues { get; set; }

        public bool IsSimple() => HasCustomValues;

        public bool UseStringValues { get; set; }

        public Dictionary<string, int?> EnumValues { get; } = new Dictionary<string, int?>();

        public Dictionary<string, string> EnumStringValues { get; } = new Dictionary<string, string>();

        public List<Type> TypeParameters { get; } = new List<Type>();

        public List<Type> GenericArguments() => TypeParameters;

        public List<Type> TypeArguments { get; } = new List<Type>();

        public List<Type> GenericTypeArguments() => TypeArguments;

        public List<Type> ConstraintTypes { get; } = new List<Type>();

        public List<Type> GenericConstraints() => ConstraintTypes;

        public List<Type> Interfaces { get; } = new List<Type>();

        public List<Type> ExtraInterfaces() => Interfaces;

        public List<FlaggedProperty> FlaggedProperties { get; } = new List<FlaggedProperty>();

        public List<FlaggedProperty> ExtraProperties => FlaggedProperties;

        public List<TypedProperty> ResolvedProperties { get; } = new List<TypedProperty>();

        public List<TypedProperty> TypedProperties => ResolvedProperties;

        public List<PropertyBinding> PropertyBindings { get; } = new List<PropertyBinding>();

        public List<PropertyBinding> BoundProperties => PropertyBindings;

        public List<MappedType> MappedTypes { get; } = new List<MappedType>();

        public List<MappedType> MappedProperties => MappedTypes;

        public List<NamedProperty> NamedProperties { get; } = new List<NamedProperty>();

        public List<NamedProperty> RenamedProperties => NamedProperties;

        /// <summary>
        /// Properties of the wrapped type that are left out of the generated one.
        /// </summary>
        public List<PropertyInfo> IncludedProperties { get; } = new List<PropertyInfo>();

        public List<PropertyInfo> ExcludedProperties() => IncludedProperties;

        public List<AccessorPair> PropertyReplacements { get; } = new List<AccessorPair>();

        public List<AccessorPair> Accessors => PropertyReplacements;

        public List<ParameterMetadata> Constructor { get; } = new List<ParameterMetadata>();

        public List<ParameterMetadata> Parameters => Constructor;

        /// <summary>
        /// Import lines written at the top of the file.
        /// </summary>
        public List<string> HeaderLines { get; } = new List<string>();

        public List<string> NamespaceFilters => HeaderLines;

        /// <summary>
        /// Lines written right before the declaration, such as decorators.
        /// </summary>
        public List<string> Decorators { get; } = new List<string>();

        public List<string> ExcludedNamespaces => Decorators;

        /// <summary>
        /// Formatted before the declaration, after the decorators.
        /// </summary>
        public List<ElementMetadata> LeadingElements { get; } = new List<ElementMetadata>();

        /// <summary>
        /// Members written inside the declaration body; their text is also searched for the names
        /// that need importing.
        /// </summary>
        public List<ElementMetadata> Elements { get; } = new List<ElementMetadata>();

        public List<ElementMetadata> AdditionalMembers => Elements;

        public List<ElementMetadata> Mappings => Elements;

        /// <summary>
        /// Files whose exports this model imports.
        /// </summary>
        public List<TypeMapping> TypeMappings { get; } = new List<TypeMapping>();

        public bool HasChildren() => TypeMappings.Any();

        public List<TypeMapping> GetChildren() => TypeMappings;

        public List<ScanOptions> AppliedOptions { get; } = new List<ScanOptions>();
    }
}
