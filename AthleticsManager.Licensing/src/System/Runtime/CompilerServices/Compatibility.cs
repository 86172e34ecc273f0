/*
 * Declares, as internal types, the compiler and analyzer attributes that netstandard2.0 lacks.
 * This lets the library use init accessors, required members, module initializers and nullable
 * flow annotations. The compiler and analyzers find these types by namespace and name, so each one
 * is placed in the namespace that newer frameworks use. Most of them hold no logic; a few keep
 * their constructor argument in a read-only property for the tools to read.
 */
#pragma warning disable IDE0130 // Пространство имён не по правилам — файл нужен только ради полифилов ниже

// Полифилы атрибутов компилятора и анализатора, которых нет в netstandard2.0.

namespace System.Runtime.CompilerServices
{
    /// <summary>Помечает точку входа, вызываемую системой до <c>Main</c>.</summary>
    [AttributeUsageAttribute(AttributeTargets.Method, Inherited = false)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
        public ModuleInitializerAttribute()
        {
        }
    }

    /// <summary>
    /// Lets a method, constructor or property be preferred over other applicable overloads; the one
    /// with the higher Priority wins.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class OverloadResolutionPriorityAttribute : Attribute
    {
        public OverloadResolutionPriorityAttribute(int priority)
        {
            Priority = priority;
        }

        public int Priority { get; }
    }

    /// <summary>
    /// The compiler emits this on types that declare required members, such as LicenseCheck and
    /// LicenseWarning with their required init properties.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class RequiredMemberAttribute : Attribute
    {
        public RequiredMemberAttribute()
        {
        }
    }

    /// <summary>
    /// Marks a type as a custom interpolated string handler, which the compiler fills piece by
    /// piece instead of formatting a whole string first.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class InterpolatedStringHandlerAttribute : Attribute
    {
        public InterpolatedStringHandlerAttribute()
        {
        }
    }

    [AttributeUsageAttribute(AttributeTargets.Class, Inherited = false)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class CompilerLoweringPreserveAttribute : Attribute
    {
        public CompilerLoweringPreserveAttribute()
        {
        }
    }

    /// <summary>
    /// The compiler needs this type for init accessors; it looks it up by full name only, so the
    /// type has no members.
    /// </summary>
    internal static class IsExternalInit
    {
    }

    /// <summary>
    /// The compiler emits this attribute on the constructors of types with required members; it
    /// needs only the constructor that takes the feature name.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class CompilerFeatureRequiredAttribute : Attribute
    {
        public CompilerFeatureRequiredAttribute(string featureName)
        {
        }
    }
}

namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Tells nullable analysis that the method never returns normally, so code after a call to it
    /// is treated as unreachable.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Method, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class DoesNotReturnAttribute : Attribute
    {
        public DoesNotReturnAttribute()
        {
        }
    }

    /// <summary>
    /// Declares that the value is non-null on output even though its declared type allows null.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class NotNullAttribute : Attribute
    {
        public NotNullAttribute()
        {
        }
    }

    /// <summary>Снимает предупреждение об атрибуте <c>required</c> с конструкторов, присваивающих всё сам.</summary>
    [AttributeUsageAttribute(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class SetsRequiredMembersAttribute : Attribute
    {
        public SetsRequiredMembersAttribute()
        {
        }
    }

    /// <summary>
    /// Analyzer hint that the argument should be a compile-time constant, optionally within the Min
    /// to Max range set through the properties below.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Parameter, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class ConstantExpectedAttribute : Attribute
    {
        public object? Min { get; set; }

        public object? Max { get; set; }

        public ConstantExpectedAttribute()
        {
        }
    }

    /// <summary>
    /// Declares that a nullable out argument is non-null when the method returns ReturnValue, as
    /// TryGetValue-style methods do with true.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Parameter, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class NotNullWhenAttribute : Attribute
    {
        public NotNullWhenAttribute(bool returnValue)
        {
            ReturnValue = returnValue;
        }

        public bool ReturnValue { get; }
    }

    /// <summary>
    /// Allows null to be passed in to a member whose declared type is non-nullable.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class AllowNullAttribute : Attribute
    {
        public AllowNullAttribute()
        {
        }
    }

    /// <summary>
    /// Declares that an argument may be null when the method returns ReturnValue, even if its type
    /// is non-nullable.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Parameter, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class MaybeNullWhenAttribute : Attribute
    {
        public MaybeNullWhenAttribute(bool returnValue)
        {
            ReturnValue = returnValue;
        }

        public bool ReturnValue { get; }
    }

    /// <summary>
    /// Forbids passing null in to a member whose declared type is nullable.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class DisallowNullAttribute : Attribute
    {
        public DisallowNullAttribute()
        {
        }
    }

    /// <summary>
    /// Declares that a value may be null on output even though its declared type is non-nullable.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class MaybeNullAttribute : Attribute
    {
        public MaybeNullAttribute()
        {
        }
    }

    /// <summary>
    /// Lifts the default ref scoping so that a ref to a struct's own fields, or a ref parameter,
    /// may escape the method.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class UnscopedRefAttribute : Attribute
    {
        public UnscopedRefAttribute()
        {
        }
    }

    /// <summary>
    /// Declares that the result is non-null whenever the argument named by ParameterName is
    /// non-null; the name must match the parameter exactly.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = true, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class NotNullIfNotNullAttribute : Attribute
    {
        public NotNullIfNotNullAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; }
    }

    /// <summary>
    /// Declares that the method does not return when its bool argument equals ParameterValue, as in
    /// assertion helpers.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Parameter, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class DoesNotReturnIfAttribute : Attribute
    {
        public DoesNotReturnIfAttribute(bool parameterValue)
        {
            ParameterValue = parameterValue;
        }

        public bool ParameterValue { get; }
    }
}
