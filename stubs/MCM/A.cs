namespace MCM.Common{} namespace UIX{}
