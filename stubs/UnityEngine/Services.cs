// Stand-ins for outside services the scripts call: Unity Ads (an ad "shows" and ends at once),
// Unity Purchasing (a billing service that answers unpaid unless a test marks a product paid),
// the empty Analytics namespace, and the Standard Assets' CrossPlatformInputManager and CarController.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Analytics { internal static class Namespace { } }

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isShowing => false;
        /// <summary>
        /// Always ready, and Show only logs. Real Unity Ads reports not ready until an ad has
        /// loaded, and an ad can be showing.
        /// </summary>
        public static bool IsReady() => true;
        public static void Show() => Debug.Log("Advertisement: an ad was shown");
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId => id;
        public ProductDefinition(string id) { this.id = id; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public bool availableToPurchase => true;
        internal Product(ProductDefinition d) { definition = d; }
    }

    public class ProductCollection
    {
        readonly Func<IEnumerable<Product>> source;
        internal ProductCollection(Func<IEnumerable<Product>> source) { this.source = source; }
        public Product WithID(string id) => source().FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    /// <summary>The billing stand-in: every purchase fails as unpaid, unless a test's own call marked the product paid.</summary>
    public static class UnityPurchasing
    {
        static readonly HashSet<string> paid = new HashSet<string>();
        /// <summary>Only for tests: the store takes this product id as paid for.</summary>
        public static void MarkPaidForTest(string productId) => paid.Add(productId);
        public static void ClearPaidForTest() => paid.Clear();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.products.ToList());
            // Called at once and always succeeds. Real Unity Purchasing initializes asynchronously
            // and may call OnInitializeFailed instead.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            readonly List<ProductDefinition> defined;
            public Store(IStoreListener listener, List<ProductDefinition> defined) { this.listener = listener; this.defined = defined; }
            /// <summary>
            /// Ids marked paid but never added to the builder are listed too. A real store
            /// controller lists only the products the builder defined.
            /// </summary>
            public ProductCollection products => new ProductCollection(() =>
                defined.Concat(paid.Where(id => defined.All(d => d.id != id)).Select(id => new ProductDefinition(id)))
                    .Select(d => new Product(d)));
            public void InitiatePurchase(Product product)
            {
                if (paid.Contains(product.definition.id)) listener.ProcessPurchase(new PurchaseEventArgs(product));
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
            public void RestoreTransactions(Action<bool> callback) => callback(false);
        }
    }
}

namespace UnityEngine.Purchasing.Security { internal static class Namespace { } }

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        /// <summary>"Horizontal" and "Vertical" from the arrow keys.</summary>
        public static float GetAxis(string name)
        {
            // Arrow keys only, unsmoothed. Unity's default input axes also take A/D and W/S and
            // ease toward the value.
            if (name == "Horizontal") return (Input.GetKey(KeyCode.RightArrow) ? 1f : 0f) - (Input.GetKey(KeyCode.LeftArrow) ? 1f : 0f);
            if (name == "Vertical") return (Input.GetKey(KeyCode.UpArrow) ? 1f : 0f) - (Input.GetKey(KeyCode.DownArrow) ? 1f : 0f);
            return 0f;
        }
    }
}

namespace UnityStandardAssets.Vehicles.Car
{
    /// <summary>Drives the Rigidbody forward up to a top speed, brakes, and can freeze the body.</summary>
    public class CarController : MonoBehaviour
    {
        internal float topSpeed = 20f;
        internal float fullTorqueForce = 30f;
        internal float brakeForce = 40f;
        Rigidbody body;

        void Awake() { body = GetComponent<Rigidbody>(); }

        public void Move(float steering, float accel, float footbrake, float handbrake)
        {
            if (body == null) return;
            accel = Mathf.Clamp01(accel);
            footbrake = -Mathf.Clamp(footbrake, -1f, 0f);
            Vector3 forward = transform.forward;
            float speed = Vector3.Dot(body.velocity, forward);
            if (accel > 0 && speed < topSpeed) body.AddForce(forward * (accel * fullTorqueForce * body.mass));
            if (footbrake > 0 && speed > 0) body.AddForce(-forward * (footbrake * brakeForce * body.mass));
            if (handbrake > 0) body.velocity = body.velocity * (1f - Mathf.Clamp01(handbrake));
        }

        public void BlockUnblockGameobject(bool unblock)
        {
            if (body == null) return;
            if (!unblock) body.velocity = Vector3.zero;
            body.constraints = unblock ? RigidbodyConstraints.None : RigidbodyConstraints.FreezeAll;
        }
    }
}
