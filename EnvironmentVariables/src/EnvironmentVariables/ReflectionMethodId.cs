/*
 * Attribute that tags methods with a key so getValue can find and call them on any object.
 * getValue scans the object's public methods, invokes the first one tagged with the requested key
 * with no arguments, and returns its result. It returns null when the object is null or no method
 * matches.
 */
using System;

namespace EnvironmentVariables
{
    [AttributeUsage( AttributeTargets.Method)]
    public class ReflectionMethodId : Attribute {
        ReflectionMethodKeys key;

        public ReflectionMethodId( ReflectionMethodKeys key ) {
            this.key = key;
        }

        public static object getValue(object o, ReflectionMethodKeys key) {
            object result = null;

            if ( o != null ) {
                Type type = o.GetType();
                foreach ( var method in type.GetMethods() ) {
                    Attribute attr = Attribute.GetCustomAttribute( method, typeof( ReflectionMethodId ) );
                    if ( attr != null && attr is ReflectionMethodId ) {
                        if ( ( (ReflectionMethodId)attr ).key == key ) {
                            result = method.Invoke( o, null );
                            return result;
                        }
                    }
                }
            }
            return result;
        }

    }
}
