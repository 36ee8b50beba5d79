/*
 * Holds two reflection helpers around Entity types. GetPropertyLogs compares two objects over the
 * properties that PropertyChangeTrackingAttribute selects and returns one PropertyChangelog for
 * each differing value. dina looks in loaded assemblies named DORVOLIO.FreeRes for concrete Entity
 * subclasses. For each one it builds a CodeDOM class "<Name>_Dynamic" that overrides the virtual,
 * untracked read-write properties. It then compiles that class, prints the generated source and
 * returns the compiled assembly.
 */
namespace DORVOLIO.Models.Restaurant
{
    using System;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using DORVOLIO.Models.Restaurant;
    using FreeSql.DataAnnotations;
    using Microsoft.CSharp;

    public static class TestTools
    {
        /// <summary>
        /// 返回记录属性更改的记录
        /// </summary>
        /// <typeparam name="T">属性</typeparam>
        /// <param name="oldObj">原值</param>
        /// <param name="newObj">新值</param>
        /// <param name="propertyName">可选，要返回指定字段的记录</param>
        /// <returns></returns>
        public static IEnumerable<PropertyChangelog<T>> GetPropertyLogs<T>(this T oldObj, T newObj, string propertyName = null)
        {
            var propertys = new List<PropertyChangelog<T>>();
            
            var tempMonitorList = new List<PropertyInfo>();


            var propInfo_attr = typeof(PropertyChangeTrackingAttribute);
            var _propInfoList = typeof(T).GetProperties();

            // IsDefined also looks at base classes, so a T that inherits from a marked class
            // counts as marked.
            var isTypeHasAttr = Attribute.IsDefined(typeof(T), typeof(PropertyChangeTrackingAttribute));
            
            PropertyChangeTrackingAttribute attr;
            foreach (var item in _propInfoList)
            {
                attr = (PropertyChangeTrackingAttribute)item.GetCustomAttribute(propInfo_attr);

                // On an unmarked type, only properties with a non-ignored attribute are kept; on a
                // marked type, unmarked properties are kept as well. For Entity this keeps
                // Account, OId, A, B, C and Date, and drops Id because its attribute sets Ignore.
                if (!isTypeHasAttr && attr == null)
                    continue;
                if(isTypeHasAttr && attr == null)
                    tempMonitorList.Add(item);
                if (attr != null && !attr.Ignore)
                    tempMonitorList.Add(item);
            }

            foreach (var prop in tempMonitorList)
            {
                // Nulls become "" so that Equals can be called. As a result, null on one side and
                // "" on the other count as equal and are not logged.
                var oldValue = prop.GetValue(oldObj) ?? "";
                var newValue = prop.GetValue(newObj) ?? "";

                // Equals on the boxed values compares by value, so a double of 2.5 against 2.5 is
                // skipped.
                if (oldValue.Equals(newValue))
                    continue;
                attr = (PropertyChangeTrackingAttribute)prop.GetCustomAttribute(propInfo_attr);
                // Properties kept only because their type is marked use their own name. A marked
                // property uses its DisplayName, which is null when the attribute was built
                // without one.
                var tmp_attrName = attr == null ? prop.Name : attr.DisplayName;
                // The four strings fill the className, propertyName, oldValue and newValue
                // parameters in that order. So ClassName receives the property name, PropertyName
                // receives the display name, and ChangedTime is set to now.
                propertys.Add(new PropertyChangelog<T>(prop.Name, tmp_attrName, oldValue.ToString(), newValue.ToString()));
            }

            // The filter compares against PropertyName, which holds the display name. The Where is
            // lazy, so it runs only when the result is enumerated.
            return string.IsNullOrEmpty(propertyName) ? propertys : propertys.Where(i => 
                i.PropertyName.Equals(propertyName)); 
        }
        
        /// <summary>
        /// 生成当前程序集中实体的动态类，类名为实体名+_Dynamic，只处理可读写且可重写的属性
        /// </summary>
        /// <returns></returns>
        public static Assembly dina()
        {
            // Only assemblies already loaded into the current AppDomain are searched. If none
            // matches, the loop is skipped and null is returned.
            var assemblylist = AppDomain.CurrentDomain.GetAssemblies().Where(w => w.GetName().Name == "DORVOLIO.FreeRes").ToList();

            //【一】获取实体基类的继承类、以及这些类中的属性
            //类对象的类型的基类（不硬编码，可以方便转移）
            var entity_base = typeof(Entity);
            foreach (var ass in assemblylist)
            {
                //此程序集中的实体类
                var entitys = ass.GetTypes().Where(t => !t.IsAbstract && entity_base.IsAssignableFrom(t) && t != entity_base);//typeof(Entity)
                foreach (var entity in entitys)
                {
                    //此实体类中的属性
                    var prop_list = entity.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(w =>
                    w.CanRead && w.CanWrite && !w.GetCustomAttributes(typeof(PropertyChangeTrackingAttribute), false).Any() && w.GetSetMethod().IsVirtual);

                    //定义动态类（命名空间和类名），生成动态类
                    var dynamic_cls = new CodeTypeDeclaration(entity.Name + "_Dynamic");
                    dynamic_cls.BaseTypes.Add(new CodeTypeReference(entity));

                    //循环添加属性
                    foreach (var prop in prop_list)
                    {
                        var dynamic_prop = new CodeMemberProperty();
                        dynamic_prop.Attributes = MemberAttributes.Public | MemberAttributes.Override;
                        dynamic_prop.Type = new CodeTypeReference(prop.PropertyType);
                        dynamic_prop.Name = prop.Name;
                        dynamic_prop.HasSet = true;
                        dynamic_prop.HasGet = true;
                        // The getter and setter reach the inherited member through base, producing
                        // "return base.Account;" and "base.Account = value;".
                        dynamic_prop.GetStatements.Add(new CodeMethodReturnStatement(
                            new CodeFieldReferenceExpression(new CodeBaseReferenceExpression(), prop.Name)));
                        dynamic_prop.SetStatements.Add(new CodeAssignStatement(
                        new CodeFieldReferenceExpression(new CodeBaseReferenceExpression(), prop.Name),
                        new CodePropertySetValueReferenceExpression()));

                        dynamic_prop.SetStatements.Add(new CodeSnippetExpression("SetProperty" +  "(ref " + prop.Name + ", value, () => SaveAI())"));
                       
                        dynamic_cls.Members.Add(dynamic_prop);
                    }

                    //在原命名空间下的Dynamic子命名空间中添加此类
                    var dynamic_ns = new CodeNamespace(entity.Namespace + ".Dynamic");
                    dynamic_ns.Types.Add(dynamic_cls);

                    //创建代码编译实例
                    var dynamic_codeUnit = new CodeCompileUnit();
                    dynamic_codeUnit.Namespaces.Add(dynamic_ns);
                    //导入必要的引用
                    dynamic_codeUnit.ReferencedAssemblies.Add("mscorlib.dll");
                    // Generated types derive from entity types, so the entity assembly is listed
                    // beside the framework ones.
                    dynamic_codeUnit.ReferencedAssemblies.Add("System.dll");
                    dynamic_codeUnit.ReferencedAssemblies.Add("System.Core.dll");
                    dynamic_codeUnit.ReferencedAssemblies.Add(ass.Location);
                    


                    //指定输出语言
                    using var csharp = new CSharpCodeProvider();
                    //开始编译
                    var dynamic_compileResule = csharp.CompileAssemblyFromDom(new CompilerParameters(), dynamic_codeUnit);
                    //编译错误输出

                    var dynamic_compileErr = dynamic_compileResule.Errors;
                    // Both branches return, so the loops end after the first entity type found. On
                    // errors it prints them and returns null; otherwise it returns that type's
                    // assembly.
                    if (dynamic_compileErr.HasErrors)
                    {
                        Console.WriteLine("错误列表：");
                        foreach (dynamic item in dynamic_compileErr)
                            Console.WriteLine("ErrorNumber:{0};Line:{1};ErrorText{2}", item.ErrorNumber, item.Line, item.ErrorText);
                        return null;
                    }
                    else
                    {
                        //编译通过，输出生成的代码
                        Console.WriteLine("编译成功。");
                        var dynamic_sb = new StringBuilder();
                        using (StringWriter sw = new StringWriter(dynamic_sb))
                        {
                            //创建相应的  转换器
                            using var provider = CodeDomProvider.CreateProvider("CSharp");
                            //生成
                            provider.GenerateCodeFromNamespace(dynamic_ns, sw, new CodeGeneratorOptions() { BlankLinesBetweenMembers = true });
                        }
                        Console.WriteLine(dynamic_sb);

                        //测试生成的程序集
                        //动态生成的程序集

                        var assembly = dynamic_compileResule.CompiledAssembly;
                        //创建一个类实例
                         var instance = assembly.CreateInstance(dynamic_ns.Name + "." + dynamic_cls.Name);
                        //测试字段、属性

                        var entity2 = new Entity2() { Account = "!11" };
                        //修改值
                        entity2.Account = "sdafaf";
                        return assembly;
                    }
                }
            }
            return null;
        }
    }
}
