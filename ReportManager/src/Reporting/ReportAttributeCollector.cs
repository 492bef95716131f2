using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ReportableAttributes = ReportManager.ReportAttributes;

namespace ReportManager.Reporting {
  /// <summary>
  /// The Report Attribute Collector collects reportable data from the data tree, gets attributes and forms a dictionary
  /// that can be loaded into memory faster and allow objects to be intializes when required. It does this by the following steps
  /// 1. It identifies classes with the "Reportable class attriubute". This is identifies the source type, source type can have more than one child
  /// 2. Create a "reportable object" from this attribute which is the returned when a type has more than one child
  /// 3. For a given type it checks to see if any of it's methods or fields have "Reportable value" atrribute
  /// 4. If it finds one, it checks to see if the return type is a complex container, if it is that it recursivley collects the attributes
  /// </summary>
  public static class ReportAttributeCollector {
    /// <summary>
    /// Builds the type tree from every ReportableClass attribute in the root object's assembly and
    /// flattens it into the ordered list the other collectors walk.
    /// </summary>
    public static List<ReportableAttributes.ReportableClass> getReflectedClasses(object rootObject) {
      var tree = getTreeStructure(rootObject, typeof(ReportableAttributes.ReportableClass));
      return tree.getTreeData();
    }

    /// <summary>
    /// Builds the tree structure with the given information.
    /// </summary>
    /// <param name="rootObject">The root object.</param>
    /// <param name="attributeType">Type of the attribute.</param>
    /// <returns></returns>
    private static ReportableTree<Type, ReportableAttributes.ReportableClass> getTreeStructure(object rootObject, Type attributeType) {
      // The assembly is loaded by the full name of the root object's own assembly, so only
      // reportable classes compiled alongside the root type are found.
      var objType = rootObject.GetType();
      var soureAssemblyName = objType.Assembly.GetName().FullName;
      var curAssembly = Assembly.Load(soureAssemblyName);
      var types = new List<Type>();
      try {
        types = curAssembly.GetTypes().ToList();
      }
      catch (ReflectionTypeLoadException ex) {
        Console.WriteLine(ex);

        foreach (Type type in ex.Types) {
          if (type != null ) {
            types.Add(type);
          }
        }
      }
      var attributes = new List<object>();
      foreach (var type in types) {
            // Only types whose namespace starts with the root type's namespace count, so a
            // reportable class in a sibling or parent namespace is ignored. A type with a null
            // namespace would throw here.
            if (type.GetCustomAttributes(attributeType, true).Length > 0 && type.Namespace.StartsWith(objType.Namespace) ) {
          attributes.AddRange(type.GetCustomAttributes(attributeType, true).ToList());
        }
      }

      var tree = new ReportableTree<Type, ReportableAttributes.ReportableClass>("test");
      // Each attribute links its source type to a child type, and the tree is built from these
      // parent and child pairs. One class can carry several attributes, so one source type can
      // have more than one child.
      foreach (var attribute in attributes) {
        var reportable = (ReportableAttributes.ReportableClass)attribute;
        var parentType = reportable.getSourceType();
        var childType = reportable.getChildType();
        var version = reportable.getVersionNumber();
        tree.addNode(parentType, childType, reportable);
      }
      return tree;
    }


    /// <summary>
    /// A List of Attributes are used to generate ReportableObject meta data.  This is Dictionary of ReportableObjects and their associated type.
    /// Keys to dictionary are referenced when recieving filter and value requests.
    /// </summary>
    /// <param name="rootObject">Top level object to start root obj interface.</param>
    /// <param name="softwareVersion"></param>
    /// <returns>Dictionary indexed by source type to ReportableObjects, ReportableObjects are independent of actual data.</returns>
    public static Dictionary<Type, ReportableInterface.IReportableAttributeHandler> getReportableObjects(object rootObject, int softwareVersion) {
      var metaObjectMap = new Dictionary<Type, ReportableInterface.IReportableAttributeHandler>();
      var classes = getReflectedClasses(rootObject);
      var index = 0;
      var switchback = false;
      object sampleObject = null;
      // Classes that come before the root's own type in the tree order are skipped. Collection
      // starts at the root type and then continues through every later class.
      foreach (var reportableClass in classes) {
        if (reportableClass.getSourceType().Equals(rootObject.GetType())) {
          switchback = true;
          sampleObject = rootObject;
        }
        // Index counts only the classes that are collected, so it matches the position in the
        // returned map rather than the position in the full class list.
        if (switchback) {
          // The visibility flag is true only when the class version is no greater than the running
          // software version. For example, version 3 with software 2 gives false, but the object
          // is still added to the map.
          var reportableObj = new ReportableObject(reportableClass, reportableClass.getVersionNumber() <= softwareVersion, index);

          populateReportableMethods(reportableClass.getSourceType(), reportableObj, sampleObject);
          populateReportableFields(reportableClass.getSourceType(), reportableObj, sampleObject);
          populateReportableFilters(reportableClass.getSourceType(), reportableObj);
          populateReportableInitializers(reportableClass.getSourceType(), reportableObj);
          // Add throws if two reportable classes share a source type after the root has been
          // reached.
          metaObjectMap.Add(reportableClass.getSourceType(), reportableObj);
          index++;
        }
        // The sample moves one level down for each class, even before the root is found. While it
        // is null this returns null, which keeps the sample aligned with the class depth.
        sampleObject = getSampleChildObject(sampleObject);
      }
      return metaObjectMap;
    }

    /// <summary>
    /// Version 2 of getReportableObjects, much simpler more streamlined method to populate Reportable Data.
    /// </summary>
    /// <param name="rootObject">Top level object to start root obj interface.</param>
    /// <param name="softwareVersion"></param>
    /// <returns>An ordered list of Report Containers, based on the data hierarchy.</returns>
    public static List<GUIElements.AbstractReportableContainerNode> getReportableColumns(object rootObject, int softwareVersion, ReportableInterface.ReportFormat format) {
      var columnMap = new List<GUIElements.AbstractReportableContainerNode>();
      GUIElements.AbstractReportableContainerNode nextTopNode;

      // In pivot format every class feeds these two shared containers: the row labels get the
      // Metadata values and the cell values get the Concrete values, as the pivot export writes
      // them. No separate per-class nodes are built.
      var parentTopNode = new GUIElements.PivotReportableContainer("Row Labels", ReportableInterface.ReportValueType.Data, softwareVersion);
      var dataTopNode = new GUIElements.PivotReportableContainer("Cell Values", ReportableInterface.ReportValueType.Data, softwareVersion);
      parentTopNode.Expand();
      dataTopNode.Expand();
      var classes = getReflectedClasses(rootObject);
      object sampleObject = null;
      var index = 0;
      var switchback = false;
      if (format == ReportableInterface.ReportFormat.Pivot) {
        columnMap.Add(parentTopNode);
        columnMap.Add(dataTopNode);
      }
      foreach (var reportableClass in classes) {


        if (reportableClass.getSourceType().Equals(rootObject.GetType())) {
          switchback = true;
          sampleObject = rootObject;
        }
        if (switchback) {
          var reportableObj = new ReportableObject(reportableClass, reportableClass.getVersionNumber() <= softwareVersion, index);

          populateReportableMethods(reportableClass.getSourceType(), reportableObj, sampleObject);
          populateReportableFields(reportableClass.getSourceType(), reportableObj, sampleObject);
          // Classes newer than the software version still move the sample and the index forward,
          // but they add no column. Because of this, the later indices keep their place in the
          // hierarchy.
          if (reportableClass.getVersionNumber() <= softwareVersion) {
            if (format == ReportableInterface.ReportFormat.Columns) {
              nextTopNode = new GUIElements.ReportableNode(reportableClass, reportableObj, index, softwareVersion);
              nextTopNode.addReportableClass(sampleObject, reportableObj, ReportableInterface.ReportValueType.Data);
              columnMap.Add(nextTopNode);
            }
            else {
              parentTopNode.addReportableClass(sampleObject, reportableObj, ReportableInterface.ReportValueType.Metadata);
              dataTopNode.addReportableClass(sampleObject, reportableObj, ReportableInterface.ReportValueType.Concrete);
            }

          }
          // Unlike getReportableObjects, the sample only starts to descend once the root has been
          // found.
          sampleObject = getSampleChildObject(sampleObject);
          index++;
        }
      }
      return columnMap;
    }


    /// <summary>
    /// Gets the sample child object which is used to get information about what a collection filter options might be. (i.e. we have collection X that has items A and B and we want to expose a filter for it.
    /// </summary>
    /// <param name="parentObject">The parent object.</param>
    /// <returns></returns>
    public static object getSampleChildObject(object parentObject) {
      object sampleObject = null;
      if (parentObject != null) {
        // Returns the first visible child that itself has children, so that the next level down
        // has a real instance to read collection keys from. It returns null if there is no such
        // child or if the children are not a List<object>.
        var childObject = ReportableInterface.ReportableInterfaceHandler.getChildObjects(parentObject, ReportableInterface.ReportableConsumer.Application);

        if (childObject != null) {
          var objList = childObject as List<object>;
          if (objList != null && objList.Count > 0) {
            for (int i = 0; i < objList.Count; i++) {
              if (ReportableInterface.ReportableInterfaceHandler.showInReport(objList[i], ReportableInterface.ReportableConsumer.Application)) {
                sampleObject = ReportableInterface.ReportableInterfaceHandler.getChildObjects(objList[i], ReportableInterface.ReportableConsumer.Application);
                // The cast assumes that a non-null result from getChildObjects is a List<object>;
                // any other type throws InvalidCastException.
                if (sampleObject != null && ((List<object>)sampleObject).Count > 0) {
                  return objList[i];
                }
              }
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Adds the reportable processes to the report columns list
    /// </summary>
    /// <param name="processes">The process pipeline.</param>
    public static List<GUIElements.ProcessNode> getReportableProcesses(ReportableAttributes.AReportableProcessPipeline processes) {
      List<GUIElements.ProcessNode> reportableSteps = new List<GUIElements.ProcessNode>();
      if (processes != null) {
        foreach (var process in processes) {
          var reportableProcess = new ReportableAttributes.ReportableFilter(process.getProcessLabel(), process.getProcessId(), process.getVersion(), process.Active, process.getReportFormat(), process.getReportValueType(), process.getToolTip());
          var reportableStep = new GUIElements.ProcessNode(reportableProcess, process);
          // Index 0 throws if the process type has no public constructor. With several
          // constructors, the one picked follows reflection order, which is not guaranteed.
          var constructor = process.getProcessType().GetConstructors()[0];
          var constParams = constructor.GetParameters();

          for (int i = 0; i < constParams.Length; i++) {
            reportableStep.Nodes.Add(new GUIElements.ParameterNode(constParams[i]));
          }
          reportableSteps.Add(reportableStep);
        }
      }
      return reportableSteps;
    }

    /// <summary>
    /// Adds the reportable filters to the report filters list
    /// </summary>
    /// <param name="rootObject">The object.</param>
    /// <param name="softwareVersion"></param>
    /// <returns></returns>
    public static List<GUIElements.FilterGroupNode> getReportableFilters(object rootObject, int softwareVersion, ReportableInterface.ReportFormat format, Dictionary<string, ReportableAttributes.AutoCompleteListFilterInitializer> paramAutoCompleteInitializerMap, int workflowGroup = 0) {
      var reportableFilters = new List<GUIElements.FilterGroupNode>();
      List<ReportableAttributes.ReportableClass> classes = getReflectedClasses(rootObject);
      object sampleObject = null;
      var index = 0;
      var switchback = false;
      Dictionary<string, bool> rowFilterEnablers = new Dictionary<string, bool>();
      foreach (var reportableClass in classes) {
        if (reportableClass.getSourceType().Equals(rootObject.GetType())) {
          switchback = true;
        }
        if (switchback) {
          var reportableObj = new ReportableObject(reportableClass, reportableClass.getVersionNumber() <= softwareVersion, index);
          if (reportableClass.getSourceType().Equals(rootObject.GetType())) {
            // Filter switches are read only on the root type and evaluated against the root
            // object. Deeper groups get the root's values.
            rowFilterEnablers = populateReportFilterEnabler(rootObject, reportableClass.getSourceType(), reportableObj);
          }
          populateReportableFilters(reportableClass.getSourceType(), reportableObj, paramAutoCompleteInitializerMap);

          populateReportableInitializers(reportableClass.getSourceType(), reportableObj);

          // The sample object passed in is the previous level's source: null for the root group,
          // then the root object, then whatever each group reports as its source.
          var reportableList = new GUIElements.FilterGroupNode(rootObject, sampleObject, softwareVersion, workflowGroup, index, reportableClass, reportableObj, format, rowFilterEnablers);

          if (sampleObject == null) {
            sampleObject = rootObject;
          }
          else {
            sampleObject = reportableList.getSource();
          }

          reportableFilters.Add(reportableList);
          index++;
        }
      }
      return reportableFilters;
    }

    /// <summary>
    /// Populates the reportable fields.
    /// </summary>
    /// <param name="objInfo">The object info.</param>
    /// <param name="metaObject">The meta object.</param>
    /// <returns>Whether or not a complex object is detected in the collection</returns>
    private static bool populateReportableFields(Type objInfo, ReportableObject metaObject, object sampleObject) {
      // Returns true only when at least one plain value was added directly. The caller uses this
      // to tell a complex member type, whose own members are reportable, from a simple value.
      if (objInfo != null) {
        var attributeCount = 0;
        var fieldInfos = objInfo.GetFields(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        foreach (var info in fieldInfos) {
          if (info.IsDefined(typeof(ReportableAttributes.ReportableValue), true)) {
            var att = info.GetCustomAttributes(typeof(ReportableAttributes.ReportableValue), true)[0];
            var returnType = info.FieldType;
            // A member whose type has reportable members of its own is recorded as complex, and
            // those inner members are added to this same meta object. A type that refers back to
            // itself would recurse without end.
            if (!populateReportableMethods(returnType, metaObject, null) && !populateReportableFields(returnType, metaObject, null)) {
              var reportableAttribute = new ReportableInterface.ReportableAttribute(att, info);
              // For a collection value, the column keys are taken from the sample's dictionary.
              // They are found only when the field really holds a Dictionary<object, object>;
              // otherwise, or with no sample, no keys are added.
              if (((ReportableInterface.IReportableValue)att).isACollection()) {
                object dictObj = null;
                if (info != null && sampleObject != null) {
                  dictObj = info.GetValue(sampleObject);
                }
                var dictList = dictObj as Dictionary<object, object>;
                if (dictList != null) {
                  foreach (KeyValuePair<object, object> col in dictList) {
                    reportableAttribute.addCollectionKeys(col.Key.ToString());
                  }
                }
              }
              metaObject.getSimpleValuesAttributes().Add(reportableAttribute);


              attributeCount++;
            }
            else {
              metaObject.getComplexValuesAttributes().Add(new ReportableInterface.ReportableAttribute(att, info));
            }
          }
        }
        return (attributeCount > 0);
      }
      return false;
    }

    /// <summary>
    /// Populates the reportable methods.
    /// </summary>
    /// <param name="objInfo">The object info.</param>
    /// <param name="metaObject">The meta object.</param>
    /// <param name="sampleObject">The sample object.</param>
    /// <returns>Whether or not the object had a complex attribute</returns>
    private static bool populateReportableMethods(Type objInfo, ReportableObject metaObject, object sampleObject) {
      if (objInfo != null) {
        var attributeCount = 0;
        var methodInfos = objInfo.GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        foreach (var info in methodInfos) {
          if (info.IsDefined(typeof(ReportableAttributes.ReportableValue), true)) {
            var att = info.GetCustomAttributes(typeof(ReportableAttributes.ReportableValue), true)[0];
            var returnType = info.ReturnType;
            if (!populateReportableMethods(returnType, metaObject, null) && !populateReportableFields(returnType, metaObject, null)) {
              var reportableAttribute = new ReportableInterface.ReportableAttribute(att, info);
              if (((ReportableInterface.IReportableValue)att).isACollection()) {
                object rspObj = null;
                if (info != null && sampleObject != null) {
                  try {
                    // Invoked with no arguments, so a collection value must be a parameterless
                    // method. A failure is logged and no collection keys are recorded.
                    rspObj = info.Invoke(sampleObject, null);
                  }
                  catch (Exception) {
                    Console.WriteLine("Method invoke failed: " + info.Name);
                  }
                }
                var dictObj = rspObj as Dictionary<object, object>;
                if (dictObj != null) {
                  foreach (KeyValuePair<object, object> col in dictObj) {
                    reportableAttribute.addCollectionKeys(col.Key.ToString());
                  }
                }
              }
              metaObject.getSimpleValuesAttributes().Add(reportableAttribute);
              attributeCount++;
            }
            else {
              metaObject.getComplexValuesAttributes().Add(new ReportableInterface.ReportableAttribute(att, info));
            }
          }
        }
        return (attributeCount > 0);
      }
      return false;
    }

    /// <summary>
    /// Populates the reportable filters.
    /// </summary>
    /// <param name="objInfo">The object information.</param>
    /// <param name="metaObject">The meta object.</param>
    /// <param name="autoCompleteBoxMap"></param>
    /// <returns></returns>

    private static bool populateReportableFilters(Type objInfo, ReportableObject metaObject, Dictionary<string, ReportableAttributes.AutoCompleteListFilterInitializer> autoCompleteBoxMap = null) {
      if (objInfo != null) {
        var attributeCount = 0;
        MethodInfo[] methodInfos = objInfo.GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);


        foreach (var info in methodInfos) {
          if (info.IsDefined(typeof(ReportableAttributes.ReportableFilter), true)) {
            var att = info.GetCustomAttributes(typeof(ReportableAttributes.ReportableFilter), true)[0];
            ReportableAttributes.AutoCompleteListFilterInitializer cbValues;
            // A filter whose id is in the map gets that autocomplete initializer set on the shared
            // attribute instance.
            if (autoCompleteBoxMap != null && autoCompleteBoxMap.TryGetValue(((ReportableAttributes.ReportableFilter)att).getReportableId(), out cbValues)) {
              ((ReportableAttributes.ReportableFilter)att).ParamAutoCompleteBoxInitializer = cbValues;
            }
            metaObject.getFilterAttributes().Add(new ReportableInterface.ReportableAttribute(att, info, info.GetParameters().ToList()));
          }
        }
        // The count is never incremented, so this always returns false once a type is given.
        return (attributeCount > 0);
      }
      return false;
    }

    /// <summary>
    /// This is a simple method that will populate the reportable initializers attribute found on a given object.  <see cref="ReportableAttributes.ReportableInitializer"/> is implemented in other standard classes.
    /// </summary>
    /// <param name="objInfo">The information of the object that we would like to look for a reportable initializer</param>
    /// <param name="metaObject">The actual object (i.e. an instance of the class <paramref name="objInfo"/>, a <see cref="ReportableObject"/></param>
    /// <returns>True if reportable initializers attribute is found.</returns>
    private static bool populateReportableInitializers(Type objInfo, ReportableObject metaObject) {
      if (objInfo != null) {
        var attributeCount = 0;
        MethodInfo[] methodInfos = objInfo.GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);


        foreach (var info in methodInfos) {
          if (info.IsDefined(typeof(ReportableAttributes.ReportableInitializer), true)) {
            var att = info.GetCustomAttributes(typeof(ReportableAttributes.ReportableInitializer), true)[0];
            metaObject.getInitializerAttributes().Add(new ReportableInterface.ReportableAttribute(att, info, info.GetParameters().ToList()));
          }
        }
        // Always false here as well, because nothing increments the count.
        return (attributeCount > 0);
      }
      return false;
    }
    /// <summary>
    /// Populates the report filter enabler.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="objInfo">The object information.</param>
    /// <param name="metaObject">The meta object.</param>
    /// <returns></returns>
    private static Dictionary<string, bool> populateReportFilterEnabler(object obj, Type objInfo, ReportableObject metaObject) {
      var filterValues = new Dictionary<string, bool>();
      if (objInfo != null) {
        MethodInfo[] methodInfos = objInfo.GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        foreach (var info in methodInfos) {
          if (info.IsDefined(typeof(ReportableAttributes.ReportableFilterSwitch), true)) {
            var att = info.GetCustomAttributes(typeof(ReportableAttributes.ReportableFilterSwitch), true)[0];
            metaObject.getFilterEnablers().Add(new ReportableInterface.ReportableAttribute(att, info));
          }
        }

        // The switches are added to the meta object's list before it is evaluated, so calling this
        // twice on the same object would add them twice and Add would then throw on the repeated
        // id.
        return metaObject.getCurrentObjectsReportFilterEnablers(obj);
      }
      return filterValues;
    }
  }
}
