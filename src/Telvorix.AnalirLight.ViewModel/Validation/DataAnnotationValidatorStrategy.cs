/*
 * Strategies that check DataAnnotations attributes and report failures as FluentValidation
 * ValidationFailure objects. The base class leaves RuleFor as a no-op, so registering rules only
 * matters for the selective strategy. The full strategy runs ASP.NET Web API model validation
 * through a throwaway controller. The selective strategy validates the root BaseEntity plus only
 * the entities and collections reached through registered RuleFor expressions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Http;
using FluentValidation.Results;
using Telvorix.AnalirLight.Contracts.Core;
using Validator = System.ComponentModel.DataAnnotations.Validator;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

namespace Telvorix.AnalirLight.ViewModel.Validation
{
    public abstract class DataAnnotationValidatorStrategy<T>
    {
        public abstract List<ValidationFailure> Validate(T instance);

        public virtual void RuleFor<TEntity>(Expression<System.Func<T, TEntity>> expression) { }
        public virtual void RuleFor<TEntity>(Expression<System.Func<T, ICollection<TEntity>>> expression) { }
    }

    public class FullDataAnnotationValidatorStrategy<T> : DataAnnotationValidatorStrategy<T>
    {
        /// <summary>
        /// ApiController is abstract, so this empty private subclass exists only to give Validate a
        /// controller instance to call.
        /// </summary>
        private class DataAnnotationValidationController : ApiController
        {
            public DataAnnotationValidationController() { }
        }

        public override List<ValidationFailure> Validate(T instance)
        {
            // A fresh HttpConfiguration on each call supplies the services that
            // controller.Validate uses to fill ModelState.
            var httpConfiguration = new HttpConfiguration();

            var controller = new DataAnnotationValidationController
            {
                Configuration = httpConfiguration
            };

            controller.Validate(instance);

            var modelState = controller.ModelState;

            var errors = new List<ValidationFailure>();

            // Every error under every model-state key becomes one failure named by that key, so a
            // property with two broken attributes yields two failures.
            if (!modelState.IsValid)
                foreach (var key in modelState.Keys)
                    foreach (var error in modelState[key].Errors)
                        errors.Add(new ValidationFailure(key, error.ErrorMessage));

            return errors;
        }
    }

    public class SelectiveDataAnnotationValidatorStrategy<T> : DataAnnotationValidatorStrategy<T>
    {
        /// <summary>
        /// Registered navigations, rewritten to return BaseEntity so entities of different types
        /// share one set. Expression trees compare by reference, so registering the same lambda
        /// twice stores it twice.
        /// </summary>
        readonly HashSet<Expression<Func<T, BaseEntity>>> _expressionsForSelectiveValidation = new HashSet<Expression<Func<T, BaseEntity>>>();
        readonly HashSet<Expression<Func<T, System.Collections.IEnumerable>>> _expressionsCollectionForSelectiveValidation = new HashSet<Expression<Func<T, System.Collections.IEnumerable>>>();

        public override void RuleFor<TEntity>(Expression<Func<T, TEntity>> expression)
        {
            // Types not derived from BaseEntity are ignored, since this strategy only validates
            // entities.
            if (typeof(BaseEntity).IsAssignableFrom(typeof(TEntity)))
            {
                var convert = Expression.Convert(expression.Body, typeof(BaseEntity));

                _expressionsForSelectiveValidation.Add(Expression.Lambda<Func<T, BaseEntity>>(convert, expression.Parameters));
            }
        }

        public override void RuleFor<TEntity>(Expression<Func<T, ICollection<TEntity>>> expression)
        {
            if (typeof(BaseEntity).IsAssignableFrom(typeof(TEntity)))
            {
                // Converted to the non-generic IEnumerable so that collections of any entity type
                // fit in one set.
                var convert = Expression.Convert(expression.Body, typeof(System.Collections.IEnumerable));

                _expressionsCollectionForSelectiveValidation.Add(Expression.Lambda<Func<T, System.Collections.IEnumerable>>(convert, expression.Parameters));
            }
        }

        /// <summary>
        /// Returns no errors when the instance is not a BaseEntity. Otherwise it gathers the root
        /// and every registered target into a set, so an entity reached twice is validated once
        /// under the set's equality. It then validates each non-null entity with all properties
        /// checked.
        /// </summary>
        public override List<ValidationFailure> Validate(T instance)
        {
            var errors = new List<ValidationFailure>();
            var objectInstance = instance as BaseEntity;

            if (objectInstance == null)
                return errors;

            var instancesToValidate = new HashSet<BaseEntity>();
            instancesToValidate.Add(objectInstance);

            foreach (var expression in _expressionsForSelectiveValidation)
            {
                // Compiled anew on every call.
                var expressionCompiled = expression.Compile();

                try
                {
                    // A null anywhere along the navigation throws NullReferenceException, which is
                    // swallowed so that path is simply skipped. A null final value is added to the
                    // set and skipped later.
                    var resolve = expressionCompiled.Invoke(instance);
                    instancesToValidate.Add(resolve);
                }
                catch (System.NullReferenceException) { }
            }

            foreach (var expression in _expressionsCollectionForSelectiveValidation)
            {
                var expressionCompiled = expression.Compile();

                try
                {
                    // Each element is cast to BaseEntity; a null collection throws and is skipped
                    // the same way.
                    foreach (BaseEntity instanceCollection in expressionCompiled.Invoke(instance))
                        instancesToValidate.Add(instanceCollection);
                }
                catch (System.NullReferenceException) { }
            }

            foreach (var parentInstance in instancesToValidate)
            {
                if (parentInstance != null)
                {
                    var validationResults = new List<ValidationResult>();
                    var context = new ValidationContext(parentInstance);

                    // validateAllProperties true checks every attribute, not just Required ones.
                    // Only the first member name is kept per result, and a result naming no member
                    // gives a failure with a null property name.
                    if (!Validator.TryValidateObject(parentInstance, context, validationResults, true))
                    {
                        foreach (var validationResult in validationResults)
                            errors.Add(new ValidationFailure(validationResult.MemberNames.FirstOrDefault(), validationResult.ErrorMessage));
                    }
                }
            }

            return errors;
        }
    }
}
