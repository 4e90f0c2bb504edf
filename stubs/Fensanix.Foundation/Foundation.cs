// Working replacement for the vendor framework (Fensanix.Foundation.*): argument checks, errors,
// collections, reflection and resource helpers the add-on calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Foundation
{
    /// <summary>
    /// Argument checks that throw on a failed condition.
    /// </summary>
    public static class Validate
    {
        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> when the value is null.
        /// </summary>
        public static void IsNotNull(object value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        /// <summary>
        /// Throws <see cref="ArgumentException"/> when the type is not the expected type or one
        /// derived from it.
        /// </summary>
        public static void IsOfType(Type type, string parameterName, Type expectedType)
        {
            if (!expectedType.IsAssignableFrom(type))
            {
                throw new ArgumentException(string.Format("Expected a value of type {0}, got {1}.", expectedType, type), parameterName);
            }
        }
    }

    /// <summary>
    /// An error found while checking or saving a business object.
    /// </summary>
    public class FensanixError
    {
        public FensanixError(string code, string message)
        {
            Code = code;
            Message = message;
        }

        public string Code { get; private set; }

        public string Message { get; private set; }
    }

    /// <summary>
    /// Factory of the framework's known errors; each one is logged when it is made.
    /// </summary>
    public static class FensanixErrors
    {
        /// <summary>
        /// The business object was saved by someone else after it was loaded.
        /// </summary>
        public static FensanixError BusinessObjectChangedByOtherUser(ILog log, string objectType, string key)
        {
            var error = new FensanixError("BusinessObjectChangedByOtherUser", string.Format("{0} with key {1} was changed by another user. Reload it and try again.", objectType, key));
            log.Warn(error.Message);
            return error;
        }
    }

    /// <summary>
    /// Exception carrying a framework error.
    /// </summary>
    public class FensanixException : Exception
    {
        public FensanixException(FensanixError error) : base(error.Message)
        {
            Error = error;
        }

        public FensanixError Error { get; private set; }
    }
}

namespace Fensanix.Foundation.Collections
{
    /// <summary>
    /// Dictionary of the framework.
    /// </summary>
    public class TordeniaDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}

namespace Fensanix.Foundation.Reflection
{
    public static class ReflectionHelper
    {
        /// <summary>
        /// Returns "Full.Type.Name, AssemblyName", the form Type.GetType loads back.
        /// </summary>
        public static string GetTypeAndAssemblyName(Type type)
        {
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }
    }
}

namespace Fensanix.Foundation.Resources
{
    public static class ResourceHelper
    {
        /// <summary>
        /// Reads an embedded resource as text; throws when the assembly has no such resource.
        /// </summary>
        public static string ReadResourceContentAsString(Assembly assembly, string resourceName)
        {
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException(string.Format("Resource '{0}' not found in {1}.", resourceName, assembly.GetName().Name));
                }
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
