// Stand-in for the billing service (UnityEngine.Purchasing), which cannot be reached here. It
// answers unpaid: every purchase fails, on a later frame. Only a test's own call to AnswerPaid
// makes it answer paid.
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseFailureReason { PaymentDeclined, ProductUnavailable }

    public enum PurchaseProcessingResult { Complete }

    public class ProductDefinition {
        public string id;
    }

    public class Product {
        public ProductDefinition definition;
    }

    public class PurchaseEventArgs {
        public Product purchasedProduct;
    }

    public interface IExtensionProvider {
    }

    public interface IStoreController {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ConfigurationBuilder {
        internal readonly Dictionary<string, ProductType> products = new Dictionary<string, ProductType>();

        public static ConfigurationBuilder Instance() {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type) {
            products[id] = type;
            return this;
        }
    }

    public static class UnityPurchasing {
        internal static bool answerPaid;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
            // Calls OnInitialized at once, inside Initialize. The real UnityPurchasing answers
            // later and can report a failed initialization instead.
            listener.OnInitialized(new Store { listener = listener, builder = builder }, null);
        }

        /// <summary>
        /// For tests only: from now on the store answers paid, until Engine.Reset.
        /// </summary>
        public static void AnswerPaid() {
            answerPaid = true;
        }

        class Store : IStoreController {
            internal IStoreListener listener;
            internal ConfigurationBuilder builder;

            public void InitiatePurchase(string productId) {
                bool paid = answerPaid && builder.products.ContainsKey(productId);
                Engine.Print("[store] buy " + productId + (paid ? ": paid" : ": refused"));
                var product = new Product { definition = new ProductDefinition { id = productId } };
                Engine.later.Add(() => {
                    if (paid) {
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    } else {
                        // Every refusal gives PaymentDeclined, whatever the cause.
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                });
            }
        }
    }
}
