// Namespaces that the code imports but uses nothing from (their assemblies are not part of this program).
namespace SourceCode.SharePointWorkflowServices2005.PageObjects { }
namespace SourceCode.SharePointWorkflowServices2005.Configuration { }
namespace SourceCode.SharePoint.Extensions { }
namespace SourceCode.SharePoint.Services { }
namespace SourceCode.SharePoint.Workflow.WebService { }
namespace SourceCode.ProcessFlow2005 { }
namespace SourceCode.K2 { }
namespace SourceCode.Workflow.Client { }
namespace SourceCode.Workflow.Management { }
namespace SourceCode.Workflow.Activities.Design { }
namespace SourceCode.SharePointWorkflowServices.Common { }
namespace SourceCode.SharePointWorkflowServices.SPS.Utilities { }
namespace SourceCode.SharePointWorkflowServices20062007.WFSearch { }
namespace K2SPUtilities { }
namespace K2WorkflowService { }
