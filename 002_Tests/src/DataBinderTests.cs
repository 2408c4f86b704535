/*
 * Specifies, through NUnit tests, how DataBinder.Bind pushes the value of an expression into a
 * setter delegate: once when binding, and again when an INotifyPropertyChanged source that the
 * expression reads raises a change. The fixture itself holds the target fields and properties, and
 * Setup resets them before each test. Sources are Foo instances, whose Next links form member
 * chains. The cases cover constants, fields, properties, chains, casts, static and instance calls,
 * composite and conditional expressions, counts of setter calls, and garbage collection.
 */
using System;
using System.Linq.Expressions;
using DataBinding;
using NUnit.Framework;

namespace Tests
{
    [TestFixture]
    public sealed class DataBinderTests
    {
        /// <summary>
        /// Plain fields raise no change notification, so tests that read them only check the value
        /// copied when binding.
        /// </summary>
        public string Field;
        public int IntField;

        private string _property;

        /// <summary>
        /// The fixture's own properties never notify either; they serve as binding targets, or as
        /// sources whose value is only checked once.
        /// </summary>
        public string Property
        {
            get { return _property; }
            set { _property = value; }
        }

        private string _otherProperty;

        public string OtherProperty
        {
            get { return _otherProperty; }
            set { _otherProperty = value; }
        }

        private int _intProperty;

        public int IntProperty
        {
            get { return _intProperty; }
            set { _intProperty = value; }
        }

        private int _otherIntProperty;

        public int OtherIntProperty
        {
            get { return _otherIntProperty; }
            set { _otherIntProperty = value; }
        }

        /// <summary>
        /// NUnit uses one fixture instance for all its tests by default, so every target is reset
        /// here; otherwise a value left by one case could make another pass.
        /// </summary>
        [SetUp]
        public void Setup()
        {
            Field = null;
            IntField = 0;
            Property = null;
            OtherProperty = null;
            IntProperty = 0;
            OtherIntProperty = 0;
        }

        [Test]
        public void Cannot_Bind_To_Null_Target()
        {
            // The setter delegate is null, and the test expects the argument check to throw
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => Bind<string>(null, () => Property));
        }

        [Test]
        public void Cannot_Bind_To_Null_Expression()
        {
            Assert.Throws<ArgumentNullException>(() => Bind<string>(s => Property = s, null));
        }

        [TestCase("FooBar")]
        public void Can_Bind_To_ReferenceType_Constant(string constant)
        {
            // A captured local reaches the expression tree as a closure field, not a literal, and
            // its current value is expected on the target right after Bind returns.
            Bind<string>(s => Property = s, () => constant);
            Assert.AreEqual(constant, Property);
        }

        [TestCase(42)]
        public void Can_Bind_To_ValueType_Constant(int constant)
        {
            Bind<int>(i => IntProperty = i, () => constant);
            Assert.AreEqual(constant, IntProperty);
        }

        [TestCase("FooBar")]
        public void Can_Bind_To_ReferenceType_Property(string value)
        {
            OtherProperty = value;
            Bind<string>(s => Property = s, () => OtherProperty);
            Assert.AreEqual(value, Property);
        }

        [TestCase(42)]
        public void Can_Bind_To_ValueType_Property(int value)
        {
            OtherIntProperty = value;
            Bind<int>(s => IntProperty = s, () => OtherIntProperty);
            Assert.AreEqual(value, IntProperty);
        }

        [TestCase("FooBar")]
        public void Can_Bind_To_ReferenceType_Field(string value)
        {
            Field = value;
            // No type argument is given; string is inferred from both lambdas.
            Bind(s => Property = s, () => Field);
            Assert.AreEqual(value, Property);
        }

        [TestCase(42)]
        public void Can_Bind_To_ValueType_Field(int value)
        {
            IntField = value;
            Bind<int>(s => IntProperty = s, () => IntField);
            Assert.AreEqual(value, IntProperty);
        }

        [TestCase("FooBar")]
        public void Refreshes_When_Bound_To_Simple_ReferenceType_Property(string newValue)
        {
            var foo = new Foo();
            // foo is a captured local, so its change notifications are the only way a later
            // assignment can reach the target.
            Bind<string>(s => Property = s, () => foo.Property);

            foo.Property = newValue;

            Assert.AreEqual(newValue, Property);
        }

        [TestCase(42)]
        public void Refreshes_When_Bound_To_Simple_ValueType_Property(int newValue)
        {
            var foo = new Foo();
            Bind<int>(s => IntProperty = s, () => foo.IntProperty);

            foo.IntProperty = newValue;

            Assert.AreEqual(newValue, IntProperty);
        }

        [Test]
        public void Does_Not_Refresh_When_Other_Property_Changes()
        {
            var foo = new Foo();
            var count = 0;

            // The setter counts calls instead of storing a value; the count is zeroed afterwards
            // because the push made while binding also calls it.
            Bind<string>(s => count++, () => foo.Property);

            count = 0;
            // Foo raises PropertyChanged naming IntProperty here, so a binding that ignored the
            // event's property name would add one to the count.
            foo.IntProperty = 42;

            Assert.AreEqual(0, count);
        }

        [TestCase("FooBar")]
        public void Can_Bind_To_Property_Chain(string value)
        {
            // The bound expression walks two Next links before reading Property on the third
            // object.
            var foo = new Foo { Next = new Foo { Next = new Foo() } };
            foo.Next.Next.Property = value;
            Bind<string>(s => Property = s, () => foo.Next.Next.Property);

            Assert.AreEqual(value, Property);
        }

        [TestCase("FooBar")]
        public void Refreshes_When_Chained_Property_Changes(string newValue)
        {
            var foo = new Foo { Next = new Foo { Next = new Foo() } };
            Bind<string>(s => Property = s, () => foo.Next.Next.Property);

            foo.Next.Next.Property = newValue;

            Assert.AreEqual(newValue, Property);
        }

        [TestCase("FooBar")]
        public void Refreshes_When_Chained_Part_Changes(string newValue)
        {
            var foo = new Foo { Next = new Foo { Next = new Foo() } };
            Bind<string>(s => Property = s, () => foo.Next.Next.Property);

            var other = new Foo();
            other.Property = newValue;
            // Replacing the last link raises a change of Next on the middle object, not of
            // Property, so the test passes only if objects along the chain are watched, not just
            // its end.
            foo.Next.Next = other;

            Assert.AreEqual(newValue, Property);
        }

        [TestCase("FooBar")]
        public void Refreshes_When_New_Chained_Part_Property_Changes(string newValue)
        {
            var foo = new Foo { Next = new Foo { Next = new Foo() } };
            Bind<string>(s => Property = s, () => foo.Next.Next.Property);

            var other = new Foo();
            foo.Next.Next = other;
            // The change is raised by an object that joined the chain after binding, so it reaches
            // the target only if the binder subscribes to the replacement.
            other.Property = newValue;

            Assert.AreEqual(newValue, Property);
        }

        /// <summary>
        /// A source reached through a conversion, not a plain member chain, must be watched too.
        /// </summary>
        [TestCase("FooBar")]
        public void Refreshes_When_Property_Of_Converted_Object_Changes(string newValue)
        {
            object boxed = new Foo();
            // The cast puts a conversion node between the closure field and the member access, so
            // the source Foo is not reached by a plain member chain.
            Bind<string>(s => Property = s, () => ((Foo)boxed).Property);

            ((Foo)boxed).Property = newValue;

            Assert.AreEqual(newValue, Property);
        }

        [TestCase("FooBar")]
        public void Can_Bind_To_Static_Method(string value)
        {
            var foo = new Foo { Property = value };
            // A static call has no instance to watch; the source, foo.Property, sits inside the
            // call's arguments.
            Bind<string>(
                s => Property = s,
                () => string.Format("{0}", foo.Property)
            );

            Assert.AreEqual(value, Property);
        }

        [TestCase("FooBar")]
        public void Refreshes_When_Static_Method_Parameter_Changes(string newValue)
        {
            var foo = new Foo();
            Bind<string>(
                s => Property = s,
                () => string.Format("{0}", foo.Property)
            );

            foo.Property = newValue;

            Assert.AreEqual(newValue, Property);
        }

        [TestCase("FooBar")]
        public void Refreshes_When_Property_Of_Parameter_Changes(string newValue)
        {
            var foo = new Foo();
            // Method reads foo.Property inside its own body, out of sight of the expression tree;
            // the only visible source is foo, passed as the argument.
            Bind<string>(
                s => Property = s,
                () => Method(foo)
            );

            foo.Property = newValue;

            Assert.AreEqual(newValue, Property);
        }

        private string Method(Foo foo)
        {
            return foo.Property;
        }

        [TestCase("FooBar")]
        public void Can_Bind_To_Instance_Method(string value)
        {
            var foo = new Foo { Property = value };
            Bind<string>(
                s => Property = s,
                () => foo.Method()
            );

            // Method() concatenates Property with itself, so FooBar yields FooBarFooBar.
            Assert.AreEqual(value + value, Property);
        }

        [TestCase("FooBar")]
        public void Refreshes_When_Bound_To_Instance_Method_And_PropertyChanges(string value)
        {
            var foo = new Foo();
            // The expression reads no property of foo directly, so a refresh depends on foo, the
            // call's instance, being watched.
            Bind<string>(
                s => Property = s,
                () => foo.Method()
            );

            foo.Property = value;

            Assert.AreEqual(value + value, Property);
        }

        [TestCase("FooBar")]
        public void Can_Bind_To_Instance_Method_With_Parameter(string value)
        {
            // foo.Property starts empty, so Method(parameter) returns just the argument: FooBar
            // stays FooBar.
            var foo = new Foo { Property = "" };
            var otherFoo = new Foo { Property = value };

            Bind<string>(
                s => Property = s,
                () => foo.Method(otherFoo.Property)
            );

            Assert.AreEqual(value, Property);
        }

        [TestCase("FooBar")]
        public void Refreshes_When_Bound_To_Instance_Method_And_Parameter_Changes(string value)
        {
            var foo = new Foo { Property = "" };
            var otherFoo = new Foo();

            Bind<string>(
                s => Property = s,
                () => foo.Method(otherFoo.Property)
            );

            // otherFoo appears only inside an argument, yet its change must rerun the whole call.
            otherFoo.Property = value;

            Assert.AreEqual(value, Property);
        }

        [TestCase("FooBar")]
        public void Can_Bind_To_Composite_Value(string value)
        {
            var foo = new Foo { Property = value };
            Bind<string>(
                s => Property = s,
                () => foo.Property + foo.Property
            );

            Assert.AreEqual(value + value, Property);
        }

        [TestCase("FooBar")]
        public void Refreshes_When_Composite_Value_Changes(string value)
        {
            var foo = new Foo();
            Bind<string>(
                s => Property = s,
                () => foo.Property + foo.Property
            );

            foo.Property = value;

            Assert.AreEqual(value + value, Property);
        }

        [TestCase("FooBar")]
        public void Refreshes_Only_Once_When_Composite_Value_Changes(string value)
        {
            var foo = new Foo();
            var count = 0;
            // foo.Property appears twice in the expression, but one change of it is expected to
            // call the setter exactly once.
            Bind<string>(
                s => count++,
                () => foo.Property + foo.Property
            );

            count = 0;
            foo.Property = value;

            Assert.AreEqual(1, count);
        }

        /// <summary>
        /// Each refresh re-wires the sources, so a later change must still call the setter once.
        /// </summary>
        [Test]
        public void Refreshes_Only_Once_After_Earlier_Refresh()
        {
            var foo = new Foo();
            var count = 0;
            Bind<string>(s => count++, () => foo.Property);

            // This first change causes a refresh; the count is zeroed only after it, so the
            // assertion shows whether handlers pile up across refreshes.
            foo.Property = "first";
            count = 0;
            foo.Property = "second";

            Assert.AreEqual(1, count);
        }
        
        [Test]
        public void Binding_Does_Not_Prevent_Object_From_Collection()
        {
            var foo = new Foo();
            var other = new Foo();
            // A weak reference reports whether the second Foo can be collected while the binding
            // still exists.
            var otherReference = new WeakReference(other);

            Bind<string>(
                s => other.Property = s,
                () => foo.Property
            );

            // Clearing the captured local removes the closure's reference to the second Foo, so
            // only a reference held by the binding could keep it alive.
            other = null;
            GC.Collect();
            
            Assert.IsFalse(otherReference.IsAlive);
            // foo stays reachable through the collection, so the source and the handlers it holds
            // still exist and the check concerns only the setter's target.
            GC.KeepAlive(foo);
        }
        
        [TestCase("FooBar")]
        public void Does_Still_Work_After_Garbage_Collection(string newValue)
        {
            var foo = new Foo();
            // The test keeps no reference to the binding, so a binding held only weakly could be
            // collected on the next line and the later change lost.
            DataBinder.Bind<string>(s => Property = s, () => foo.Property);

            GC.Collect();
            foo.Property = newValue;

            Assert.AreEqual(newValue, Property);
        }

        [TestCase("FooBar")]
        public void Binding_Can_Contain_Condition(string value)
        {
            var foo = new Foo();
            // foo.Next is null after construction, so the conditional picks the empty string
            // without reading foo.Next.Property.
            Bind<string>(s => Property = s, () => foo.Next == null ? "" : foo.Next.Property);

            Assert.AreEqual("", Property);
        }

        /// <summary>
        /// A chain must not be followed past a null link that the condition guards.
        /// </summary>
        [Test]
        public void Binding_Can_Contain_Condition_Over_Null_Link_Of_Chain()
        {
            var foo = new Foo();
            // With foo.Next null, walking the whole chain to subscribe would dereference null when
            // it reaches foo.Next.Next.
            Bind<string>(s => Property = s, () => foo.Next == null ? "" : foo.Next.Next.Property);

            Assert.AreEqual("", Property);
        }

        [TestCase("FooBar")]
        public void Refreshes_When_Condition_Changes(string value)
        {
            var foo = new Foo();
            Bind<string>(s => Property = s, () => foo.Next == null ? "" : foo.Next.Property);

            // Setting Next flips the condition, and the chosen branch then reads Property from an
            // object that did not exist when binding.
            foo.Next = new Foo { Property = value };

            Assert.AreEqual(value, Property);
        }

        [Test]
        public void Does_Not_Refresh_When_Old_Value_Property_Changes()
        {
            var foo = new Foo { Next = new Foo() };
            var oldValue = new Foo();
            foo.Next.Next = oldValue;
            var count = 0;
            Bind<string>(s => count++, () => foo.Next.Next.Property);

            // Replacing the last link detaches oldValue from the chain; its later change is
            // expected to leave the count at zero.
            foo.Next.Next = new Foo();
            count = 0;
            oldValue.Property = "NEWVALUE";

            Assert.AreEqual(0, count);
        }

        /// <summary>
        /// Used by every test but one; it forwards both arguments unchanged to DataBinder.Bind.
        /// </summary>
        private void Bind<TResult>(Action<TResult> property, Expression<Func<TResult>> valueExpression)
        {
            DataBinder.Bind<TResult>(property, valueExpression);
        }
    }
}
